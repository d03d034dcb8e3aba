/*
 * Idle state entered when AutoMoving is turned off; it yields each frame until AutoMoving is true
 * again, then hands control back to the wait state.
 */
using UnityEngine;
using System.Collections;
using Common.States;

namespace Common.CameraManagement.Orthogonal.States
{
    public class CameraDisabledState : CameraBaseState
    {
        public CameraDisabledState(OrthoCameraController context)
            : base(context)
        {
        }


        public override IEnumerator DoWork()
        {
            while (Context.AutoMoving == false)
            {
                yield return 0;
            }

            NextGameState = new CameraWaitState(Context);
        }
    }
}
