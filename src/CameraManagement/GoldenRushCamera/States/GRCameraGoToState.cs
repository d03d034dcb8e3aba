/*
 * Animates the camera to the point and zoom stored in Context.GoToObject, then clears that request
 * and returns to waiting. The request is cleared after the move, so the wait state doesn't start
 * the same trip again.
 */
using System.Collections.Generic;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraGoToState : GRCameraBaseState
    {
        public GRCameraGoToState(Common.CameraManagement.GRCameraController context)
            : base(context)
        { }

        public override System.Collections.IEnumerator DoWork()
        {
            var e = Context.MoveTo(Context.GoToObject.ToZoom01, Context.GoToObject.WorldPoint);
            while (e.MoveNext())
            {
                yield return e.Current;
            }
            Context.ResetGoToObject();
            NextGameState = new GRCameraWaitState(Context);
        }
    }
}
