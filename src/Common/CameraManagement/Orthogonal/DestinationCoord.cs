/*
 * Immutable pair of a camera position and scale. Empty is a single shared instance at the origin
 * with scale 1, returned on every read rather than rebuilt.
 */
using UnityEngine;

namespace Common.CameraManagement.Orthogonal
{
    public class DestinationCoord
    {
        public readonly Vector3 Position;
        public readonly float Scale;

        public DestinationCoord(Vector3 position, float scale)
        {
            Position = position;
            Scale = scale;
        }

        private static readonly DestinationCoord empty = new DestinationCoord(Vector3.zero, 1);

        public static DestinationCoord Empty
        {
            get { return empty; }
        }
    }
}
