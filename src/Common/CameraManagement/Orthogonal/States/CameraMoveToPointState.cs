/*
 * Animates a forced move over TimeForForceMoveS seconds. It interpolates linearly from the
 * position and scale captured on entry to the stored destination, then clears the request and
 * returns to the wait state.
 */
using UnityEngine;
using System.Collections;
using Common.States;
using Common.CameraManagement.Orthogonal;

namespace Common.CameraManagement.Orthogonal.States
{
    public class CameraMoveToPointState : CameraBaseState
    {
        public CameraMoveToPointState(OrthoCameraController context)
            : base(context)
        {
        }


        public override IEnumerator DoWork()
        {
            Vector3 startPosition = Context.Position;
            float startScale = Context.Scale;
            float elapsedTime = 0;

            // The loop ends after the duration elapses or when StopForceMove clears IsForceMove;
            // the destination is re-clamped each frame at its target scale.
            while (elapsedTime <= Context.TimeForForceMoveS && Context.IsForceMove)
            {
                Vector3 maxNearPoint = Context.GetMaxNearPoint(Context.DestinationCoord.Position, Context.DestinationCoord.Scale);
                if (Context.AutoMoving == false)
                {
                    NextGameState = new CameraDisabledState(Context);
                    yield break;
                }

                elapsedTime += Time.deltaTime;
                // Gives the progress fraction, e.g. a 1 s duration with 0.25 s elapsed yields
                // 0.25, placing position and scale a quarter of the way; clamping keeps the final
                // frame from overshooting.
                float relativeElapsedTime = Mathf.Clamp01(Mathf.InverseLerp(0, Context.TimeForForceMoveS, elapsedTime));

                Vector3 curPosition = Vector3.Lerp(startPosition, maxNearPoint, relativeElapsedTime);
                Context.SetPosition(curPosition);

                float curScale = Mathf.Lerp(startScale, Context.DestinationCoord.Scale, relativeElapsedTime);
                Context.SetScale(curScale);

                yield return 0;
            }

            Context.StopForceMove();
            NextGameState = new CameraWaitState(Context);
        }
    }
}
