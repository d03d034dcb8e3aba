/*
 * Polls the controller once per frame and moves to the disabled, follow or move-to-point state,
 * checked in that order. A disabled camera therefore ignores requests, and following wins over a
 * pending forced move.
 */
using System.Collections;
using Common.States;
using UnityEngine;

namespace Common.CameraManagement.Orthogonal.States
{
    public class CameraWaitState : CameraBaseState
    {
        public CameraWaitState(OrthoCameraController context)
            : base(context)
        {
        }


        public override IEnumerator DoWork()
        {
            while(true)
            {
                if (Context.AutoMoving == false)
                {
                    NextGameState = new CameraDisabledState(Context);
                    yield break;
                }

                if (Context.IsFollow)
                {
                    NextGameState = new CameraFollowObjectState(Context);
                    yield break;
                }

                if (Context.IsForceMove)
                {
                    NextGameState = new CameraMoveToPointState(Context);
                    yield break;
                }

                yield return 0;
            }
        }
    }
}
