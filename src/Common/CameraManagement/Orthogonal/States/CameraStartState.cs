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
        /// Starts fully zoomed out, then ends the machine with an empty state.
        /// </summary>
        public override IEnumerator DoWork()
        {
            Context.SetScale(1);
            NextGameState = new EmptyState();
            yield break;
        }
    }
}
