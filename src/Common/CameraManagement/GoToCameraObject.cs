/*
 * Immutable go-to request holding the world point and target zoom recorded by
 * GRCameraController.GoTo and read by the go-to state.
 */
using UnityEngine;

namespace Common.CameraManagement
{
    public class GoToCameraObject
    {
        public readonly Vector3 WorldPoint;
        public readonly float ToZoom01;

        public GoToCameraObject(Vector3 worldPoint, float toZoom01)
        {
            WorldPoint = worldPoint;
            ToZoom01 = toZoom01;
        }
    }

}
