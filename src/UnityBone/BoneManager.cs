using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityBone
{
    /// <summary>
    /// Gives a unit's skeleton bones as scene objects (Bone), looked up by Spine bone name. A bone
    /// object is made the first time it is asked for, as a child of the skeleton's object.
    /// </summary>
    public class BoneManager : MonoBehaviour
    {
        public SkeletonRenderer Skeleton;

        private readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

        /// <summary>
        /// Null, with an error logged, when the skeleton has no bone of that name.
        /// </summary>
        public Bone this[string boneName]
        {
            get
            {
                Bone bone;
                if (bones.TryGetValue(boneName, out bone) && bone)
                    return bone;

                var skeleton = GetSkeleton();
                var spineBone = skeleton != null ? skeleton.FindBone(boneName) : null;
                if (spineBone == null)
                {
                    Debug.LogError("BoneManager(" + name + "): bone '" + boneName + "' not found!");
                    return null;
                }
                return CreateBone(spineBone);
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

        private List<Bone> GetBones(Func<Bone, bool> filter)
        {
            var result = new List<Bone>();
            var skeleton = GetSkeleton();
            if (skeleton == null)
                return result;

            foreach (var spineBone in skeleton.Bones)
            {
                Bone bone;
                if (!bones.TryGetValue(spineBone.Data.Name, out bone) || !bone)
                    bone = CreateBone(spineBone);
                else if (!bone.IsActive)
                    bone.UpdateTransform();

                if (filter == null || filter(bone))
                    result.Add(bone);
            }
            return result;
        }

        private Spine.Skeleton GetSkeleton()
        {
            if (!Skeleton)
                Skeleton = GetComponentInChildren<SkeletonRenderer>();
            return Skeleton ? Skeleton.skeleton : null;
        }

        private Bone CreateBone(Spine.Bone spineBone)
        {
            var boneObject = new GameObject(spineBone.Data.Name);
            boneObject.transform.parent = Skeleton.transform;
            var bone = boneObject.AddComponent<Bone>();
            bone.Bind(spineBone, Skeleton.transform);
            bones[spineBone.Data.Name] = bone;
            return bone;
        }
    }
}
