/*
 * Drags the map with one finger until it lifts, checking for interruptions each frame. A pending
 * GoTo request or a second new touch ends the drag early and passes control to the go-to or pinch
 * state. On release it picks a follow-up: a double tap zooms toward the tapped point, a fast
 * enough final speed starts an inertial swipe, and otherwise the camera waits.
 */
using System.Collections;
using Common.States;
using UnityEngine;

using Miscellaneous.Scripts.Input;
using Common.CameraManagement;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraMoveState : GRCameraBaseState
    {
        private readonly RubbishManipulator manipulator;

        public GRCameraMoveState(Common.CameraManagement.GRCameraController context, IManipulator manipulator)
            : base(context)
        {
            // Wrapping the touch records its start position and time, so per-frame deltas and
            // speed can be measured from the first update.
            this.manipulator = new RubbishManipulator(manipulator);
        }

        public override IEnumerator DoWork()
        {
   
            yield return 0;
            while (!manipulator.Source.CheckPhase(ManipulatorPhase.Finished))
            {
                if (Context.GoToObject != null)
                {
                    NextGameState = new GRCameraGoToState(Context);
                    yield break;
                }
                IManipulator secondManipulator;
                if (InputManager.GetAnyManipulator(ManipulatorPhase.Began, out secondManipulator))
                {
                    NextGameState = new GRCameraManualZoomState(Context, this.manipulator.Source, secondManipulator);
                    yield break;
                }

                var lastMapPoint = Context.ScreenToWorld(manipulator.LastPosition);
                var curMapPoint = Context.ScreenToWorld(manipulator.Source.Position);
                // The camera moves by the world delta reversed, so the map point under the finger
                // follows the finger.
                Context.Translate(lastMapPoint - curMapPoint);

                manipulator.Update();
                yield return 0;
            }

            if (DoubleTap != null)
            {
                // The target scale mirrors the current one, so a scale of 0.3 zooms to 0.7.
                NextGameState = new GRCameraAutomaticZoomState(Context, 1f - Context.Scale, Context.ScreenToWorld(DoubleTap.Position));
            }
            else if (manipulator.LastSpeed.magnitude > 0.01)
            {
                NextGameState = new GRCameraSwipeMoveState(Context, manipulator.LastSpeed);
            }
            else
            {
                NextGameState = new GRCameraWaitState(Context);
            }
        }
    }
}
