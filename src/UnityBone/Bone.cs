using UnityEngine;

namespace UnityBone
{
    /// <summary>
    /// A scene object that follows one bone of a unit's Spine skeleton, so effects can be placed on
    /// or parented to a body part. It follows only while activated: every Activate(true) must be
    /// matched by one Activate(false).
    /// </summary>
    public class Bone : MonoBehaviour
    {
        private Spine.Bone spineBone;
        private Transform skeletonTransform;
        private int activeCount;

        public string Name { get; private set; }

        public bool IsActive
        {
            get { return activeCount > 0; }
        }

        public void Bind(Spine.Bone bone, Transform skeletonRoot)
        {
            spineBone = bone;
            skeletonTransform = skeletonRoot;
            Name = bone.Data.Name;
            gameObject.name = Name;
            UpdateTransform();
        }

        public void Activate(bool active = true)
        {
            if (active)
            {
                activeCount++;
                // Placed at once, so callers can read the position in the same frame.
                UpdateTransform();
            }
            else if (activeCount > 0)
            {
                activeCount--;
            }
        }

        /// <summary>
        /// Moves this object to the bone's current pose: Spine world coordinates are local to the
        /// skeleton's object.
        /// </summary>
        public void UpdateTransform()
        {
            if (spineBone == null || !skeletonTransform)
                return;

            transform.position = skeletonTransform.TransformPoint(new Vector3(spineBone.WorldX, spineBone.WorldY, 0f));
            transform.rotation = skeletonTransform.rotation * Quaternion.Euler(0f, 0f, spineBone.WorldRotation);
        }

        /// <summary>
        /// After the skeleton has been animated in Update.
        /// </summary>
        protected void LateUpdate()
        {
            if (IsActive)
            {
                UpdateTransform();
            }
        }
    }
}
