/*
 * Turns a two-finger pinch into live zoom about the world point under the fingers' starting
 * midpoint. Each frame it converts the change in finger distance into a scale offset, clamps the
 * new scale to 0..1 and places the camera with GetMaxNearPoint for that scale. When either finger
 * finishes, it hands off to an automatic zoom toward the last direction of travel.
 */
using System.Collections;
using UnityEngine;

using Miscellaneous.Scripts.Input;

namespace CameraManagement.GoldenRushCamera.States
{
    public class GRCameraManualZoomState : GRCameraBaseState
    {
        private readonly IManipulator first;
        private readonly IManipulator second;

        public GRCameraManualZoomState(Common.CameraManagement.GRCameraController context, 
            IManipulator firstManipulator, IManipulator secondManipulator)
            : base(context)
        {
            first = firstManipulator;
            second = secondManipulator;
        }

        public override IEnumerator DoWork()
        {
            // The pivot is fixed once at the start, so the zoom stays anchored even as the fingers
            // drift.
            var toWorldPoint = Context.ScreenToWorld(Vector3.Lerp(first.Position, second.Position, 0.5f));
            float curDistance = Vector3.Distance(first.Position, second.Position);
            float zoomDirection = 0f;
            while (!first.CheckPhase(ManipulatorPhase.Finished) && !second.CheckPhase(ManipulatorPhase.Finished))
            {
                float newDistance = Vector3.Distance(first.Position, second.Position);
                // Fingers moving together give a positive offset, which raises the scale. For
                // example, going from 500 to 480 pixels apart on a 1000-pixel-wide screen gives 20
                // / 1000 * 10 = 0.2.
                float newZoomOffset = curDistance - newDistance;
                newZoomOffset /= Screen.width;
                newZoomOffset *= 10;
                if (Mathf.Abs(newZoomOffset) < 0.01)
                {
                    yield return 0;
                }
                float newScale = Mathf.Clamp01(Context.Controller.Scale + newZoomOffset);
                Vector3 maxNearPoint = Context.Controller.GetMaxNearPoint(toWorldPoint, newScale);
                Context.Controller.SetPosition(maxNearPoint);
                Context.Controller.SetScale(newScale);
                curDistance = newDistance;
                zoomDirection = newZoomOffset;
                yield return 0;
            }
            // Only the last frame's offset decides here: a positive one finishes at scale 1, and
            // zero or negative finishes at scale 0.
            NextGameState = new GRCameraAutomaticZoomState(Context, zoomDirection > 0 ? 1 : 0, toWorldPoint);
        }
    }
}
