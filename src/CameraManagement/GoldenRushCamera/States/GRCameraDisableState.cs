/*
 * Holds the camera still while Context.Disable is true, yielding once per frame, and returns to
 * the wait state as soon as the flag clears.
 */
using System.Collections;
using System.Collections.Generic;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraDisableState : GRCameraBaseState
    {
        public GRCameraDisableState(Common.CameraManagement.GRCameraController context)
            : base(context)
        {

        }

        public override IEnumerator DoWork()
        {
            while (Context.Disable)
            {
                yield return 0;
            }
            NextGameState = new GRCameraWaitState(Context);
        }
    }
}
