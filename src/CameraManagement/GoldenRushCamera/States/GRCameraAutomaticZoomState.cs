/*
 * Runs the camera's animated move and zoom toward a fixed scale and world point, then hands
 * control back to the wait state. The target pair is captured at construction, and DoWork relays
 * each frame of Context.MoveTo until that enumerator ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraAutomaticZoomState : GRCameraBaseState
    {
        private readonly float toScale01;
        private readonly Vector3 toWorldPoint;

        public GRCameraAutomaticZoomState(Common.CameraManagement.GRCameraController context, float toScale01, Vector3 toWorldPoint)
            : base(context)
        {
            this.toScale01 = toScale01;
            this.toWorldPoint = toWorldPoint;
        }


        public override IEnumerator DoWork()
        {
            var e = Context.MoveTo(toScale01, toWorldPoint);
            while (e.MoveNext())
            {
                yield return e.Current;
            }
            NextGameState = new GRCameraWaitState(Context);
        }
    }
}
