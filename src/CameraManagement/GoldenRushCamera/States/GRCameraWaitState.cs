/*
 * Idle state that polls once per frame and leaves on the first trigger it finds, checked in fixed
 * priority: disable, a GoTo request, a double tap, then new touches. Two or more fresh touches
 * start a pinch with the first two, and one touch starts a drag. Because Disable is checked first,
 * a disabled camera ignores pending GoTo requests and input until it is enabled again.
 */
using System.Collections;

using CameraManagement.GoldenRushCamera.States;
using Common.States;
using UnityEngine;

using Miscellaneous.Scripts.Input;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraWaitState : GRCameraBaseState
    {
        public GRCameraWaitState(Common.CameraManagement.GRCameraController context)
            : base(context)
        {
            
        }

        public override IEnumerator DoWork()
        {
            while (true)
            {
                if (Context.Disable)
                {
                    NextGameState = new GRCameraDisableState(Context);
                    break;
                }

                if (Context.GoToObject != null)
                {
                    NextGameState = new GRCameraGoToState(Context);
                    break;
                }

                if (DoubleTap != null)
                {
                    // Zooms toward the tap with a mirrored scale, so 0.25 becomes 0.75.
                    NextGameState = new GRCameraAutomaticZoomState(Context, 1f - Context.Scale, Context.ScreenToWorld(DoubleTap.Position));
                    break;
                }

                System.Collections.Generic.List<IManipulator> beganManipulators;
                if (InputManager.GetAllManipulators(ManipulatorPhase.Began, out beganManipulators))
                {
                    if (beganManipulators.Count > 1)
                    {
                        NextGameState = new GRCameraManualZoomState(Context, beganManipulators[0], beganManipulators[1]);
                        break;
                    }

                    var first = beganManipulators[0];
                    NextGameState = new GRCameraMoveState(Context, first);
                    break;
                }
                yield return 0;
            }
        }
    }
}
