/*
 * Coasts the camera after a flick along the release direction, slowing linearly until its strength
 * drops to the controller's threshold, then waits. A new touch cancels the coast and starts a
 * drag.
 */
using System.Collections;
using Common.States;
using UnityEngine;

using Miscellaneous.Scripts.Input;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraSwipeMoveState : GRCameraBaseState
    {
        private const float InertiaFactor = 10000f;
        private const float MaxAcceleration = 10f;

        private readonly Vector3 direction;
        private float accelerationMagnitude;
        private float speedMagnitude;
        private float attenuationMagnitude;

        public GRCameraSwipeMoveState(Common.CameraManagement.GRCameraController context, Vector3 acceleration)
            : base(context)
        {
            direction = acceleration.normalized;
            // Strength is 2.5 times the release speed, capped at 10, and attenuation removes all
            // of it over AttenuationSwipeMoveTimeS. For example, a speed of 2 gives a strength of
            // 5, lost at 5 per second over one second.
            accelerationMagnitude = Mathf.Clamp(acceleration.magnitude * 2.5f, 0, MaxAcceleration);
            attenuationMagnitude = accelerationMagnitude / context.AttenuationSwipeMoveTimeS;
        }

        public override IEnumerator DoWork()
        {
            speedMagnitude = 0;
            while (accelerationMagnitude > Context.SwipeAccelerationTreshold)
            {
                IManipulator manipulator;
                if (InputManager.GetAnyManipulator(ManipulatorPhase.Began, out manipulator))
                {
                    NextGameState = new GRCameraMoveState(Context, manipulator);
                    yield break;
                }

                speedMagnitude = accelerationMagnitude * InertiaFactor * Time.deltaTime;
                // At strength 5 and 60 fps the screen offset is about 5 * 10000 * 0.0167 = 833
                // pixels. It is turned into a world delta, negated so the map follows the flick,
                // then scaled by frame time again.
                Vector3 offsetInworld = Context.ScreenToWorld(Vector2.zero) - Context.ScreenToWorld((direction * speedMagnitude));
                Context.Translate(offsetInworld * Time.deltaTime);
                accelerationMagnitude -= attenuationMagnitude * Time.deltaTime;
                yield return 0;
            }

            NextGameState = new GRCameraWaitState(Context);
        }
    }
}
