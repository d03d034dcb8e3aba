// Stand-in for the Unity engine: navigation. There is no baked mesh: every point counts as on it, and an agent walks straight to its destination at its speed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 destination;

        public float speed { get; set; } = 3.5f;
        public float radius { get; } = 0.5f;
        /// <summary>Every area, by default.</summary>
        public int areaMask { get; set; } = -1;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public Vector3 velocity { get; private set; }
        public bool hasPath { get; private set; }

        /// <summary>Paths are found at once, so none is ever pending.</summary>
        public bool pathPending { get { return false; } }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        public void Move(Vector3 offset) { transform.position += offset; }

        /// <summary>Samples the agent's own position; the path never ends early.</summary>
        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit)
        {
            NavMesh.SamplePosition(transform.position, out hit, maxDistance, this.areaMask & areaMask);
            return false;
        }

        void Update()
        {
            if (!hasPath) return;
            var offset = destination - transform.position;
            float step = speed * Time.deltaTime;
            if (offset.magnitude <= step)
            {
                transform.position = destination;
                ResetPath();
                return;
            }
            velocity = offset.normalized * speed;
            transform.position += velocity * Time.deltaTime;
        }
    }

    public static class NavMesh
    {
        static readonly List<string> areas = new List<string> { "Walkable", "Not Walkable", "Jump" };

        /// <summary>With no baked mesh the point itself is the nearest point on it, in the first area of the mask.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit(sourcePosition, areaMask & -areaMask);
            return true;
        }

        /// <summary>The index of a named area; a name not yet known is given the next free index.</summary>
        public static int GetAreaFromName(string areaName)
        {
            if (!areas.Contains(areaName) && areas.Count < 32) areas.Add(areaName);
            return areas.IndexOf(areaName);
        }
    }

    public struct NavMeshHit
    {
        internal NavMeshHit(Vector3 position, int mask)
        {
            this.position = position;
            this.mask = mask;
            hit = true;
        }

        public Vector3 position { get; }
        public int mask { get; }
        public bool hit { get; }
    }

    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0, HighQualityObstacleAvoidance = 4
    }
}
