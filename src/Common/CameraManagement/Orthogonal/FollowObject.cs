/*
 * Pairs a scene script with a scale to follow. Position reads the script's transform live on each
 * access, and IsDestroyed uses Unity's object check, so it is true once the script is destroyed or
 * null, as in Empty.
 */
using UnityEngine;

namespace Common.CameraManagement.Orthogonal
{
    public class FollowObject
    {
        private readonly MonoBehaviourExt script;

        public readonly float Scale;

        public FollowObject(MonoBehaviourExt script, float scale)
        {
            this.script = script;
            Scale = scale;
        }

        private static readonly FollowObject empty = new FollowObject(null, 1);

        public Vector3 Position { get { return script.transform.position; } }
        public bool IsDestroyed { get { return !script; } }

        public static FollowObject Empty
        {
            get { return empty; }
        }
    }

}
