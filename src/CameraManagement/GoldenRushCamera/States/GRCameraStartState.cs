/*
 * Entry state of the camera machine. On its first step it queues an automatic zoom to scale 0,
 * centred on the world point at the viewport's middle, and then ends.
 */
using System.Collections;
using Common.States;
using UnityEngine;

using Miscellaneous.Scripts.Input;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraStartState : GRCameraBaseState
    {
        public GRCameraStartState(Common.CameraManagement.GRCameraController context)
            : base(context)
        {

        }

        public override IEnumerator DoWork()
        {
            NextGameState = new GRCameraAutomaticZoomState(Context, 0, Context.ViewportToWorld(new Vector2(0.5f, 0.5f)));
            yield break;
        }
    }
}
