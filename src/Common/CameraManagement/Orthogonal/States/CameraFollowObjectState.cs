/*
 * Keeps the camera tracking a followed object each frame while IsFollow stays true, stepping
 * toward it at a capped speed and adjusting zoom toward its requested scale. It returns to the
 * wait state when following stops or the target is destroyed, and goes to the disabled state when
 * AutoMoving is cleared.
 */
using System;
using System.Collections;
using Common.States;
using UnityEngine;

namespace Common.CameraManagement.Orthogonal.States
{
    public class CameraFollowObjectState : CameraBaseState
    {
        public CameraFollowObjectState(OrthoCameraController context)
            : base(context)
        {
        }


        public override IEnumerator DoWork()
        {
            if (Context.FollowObject.IsDestroyed)
            {
                Context.StopFollowObject();
                NextGameState = new CameraWaitState(Context);
                yield break;
            }

            while (Context.IsFollow)
            {
                if (Context.FollowObject.IsDestroyed)
                {
                    Context.StopFollowObject();
                    break;
                }

                if (Context.AutoMoving == false)
                {
                    NextGameState = new CameraDisabledState(Context);
                    yield break;
                }

                // Outside the allowable screen rect the camera catches up at full follow speed;
                // inside it, the camera moves only if a nonzero in-bounds speed is configured.
                if (Context.AllowableFollowObjectPositionOnScreen.Contains(Context.GetPositionOnScreen(Context.FollowObject.Position)) == false)
                {
                    Move(Context.MaxMoveFollowSpeed);
                }
                else if(Mathf.Approximately(Context.MaxMoveFollowSpeedInAllowableBounds, 0) == false)
                {
                    Move(Context.MaxMoveFollowSpeedInAllowableBounds);
                }

                yield return 0;
            }

            NextGameState = new CameraWaitState(Context);
        }


        private void Move(float maxSpeed)
        {
            Vector3 direction = Context.FollowObject.Position - Context.Position;
            float speed = maxSpeed * Time.deltaTime;
            direction = new Vector3(direction.x, direction.y, 0);
            // The step is capped at maxSpeed × deltaTime world units per frame, e.g. speed 50 at
            // 0.02 s allows 1 unit; z was zeroed so only the plane moves.
            direction = Vector3.ClampMagnitude(direction, speed);
            Context.Translate(direction);

            float scaleOffset = Context.FollowObject.Scale - Context.Scale;
            if (Mathf.Approximately(scaleOffset, 0) == false)
            {
                Context.Zoom(scaleOffset);
            }
        }
    }
}
