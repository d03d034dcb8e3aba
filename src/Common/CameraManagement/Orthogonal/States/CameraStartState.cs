using UnityEngine;
using System.Collections;
using Common.States;

namespace Common.CameraManagement.Orthogonal.States
{
    public class CameraStartState : CameraBaseState
    {
        public CameraStartState(OrthoCameraController context)
            : base(context)
        {
        }


        /// <summary>
        /// Starts fully zoomed out, then waits for a follow, a forced move or disabling.
        /// </summary>
        public override IEnumerator DoWork()
        {
            Context.SetScale(1);
            NextGameState = new CameraWaitState(Context);
            yield break;
        }
    }
}
