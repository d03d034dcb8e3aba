using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityBone
{
    /// <summary>
    /// Finds the bones (Bone objects) under a unit by their skeleton bone name.
    /// </summary>
    public class BoneManager : MonoBehaviour
    {
        private Dictionary<string, Bone> bones;

        /// <summary>
        /// Null, with an error logged, when the unit has no bone of that name.
        /// </summary>
        public Bone this[string boneName]
        {
            get
            {
                Bone bone;
                if (boneName != null && Bones.TryGetValue(boneName, out bone) && bone)
                    return bone;

                Debug.LogError("BoneManager(" + name + "): bone '" + boneName + "' not found!");
                return null;
            }
        }

        /// <summary>
        /// A random bone among those the filter accepts; null when none does.
        /// </summary>
        public Bone GetRandomBone(Func<Bone, bool> filter)
        {
            var candidates = GetBones(filter);
            return candidates.Count > 0 ? candidates[UnityEngine.Random.Range(0, candidates.Count)] : null;
        }

        /// <summary>
        /// The accepted bone nearest to a world position; null when the filter accepts none.
        /// </summary>
        public Bone GetNearestBone(Vector3 position, Func<Bone, bool> filter)
        {
            Bone nearest = null;
            var nearestDistance = 0f;
            foreach (var bone in GetBones(filter))
            {
                var distance = (bone.transform.position - position).sqrMagnitude;
                if (nearest == null || distance < nearestDistance)
                {
                    nearest = bone;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        private Dictionary<string, Bone> Bones
        {
            get
            {
                // Collected on first use; the first bone of a name wins.
                if (bones == null)
                {
                    bones = new Dictionary<string, Bone>();
                    foreach (var bone in GetComponentsInChildren<Bone>(true))
                    {
                        if (bone.Name != null && !bones.ContainsKey(bone.Name))
                            bones.Add(bone.Name, bone);
                    }
                }
                return bones;
            }
        }

        private List<Bone> GetBones(Func<Bone, bool> filter)
        {
            var result = new List<Bone>();
            foreach (var bone in Bones.Values)
            {
                if (bone && (filter == null || filter(bone)))
                    result.Add(bone);
            }
            return result;
        }
    }
}
