namespace UnityBone
{
    /// <summary>
    /// A skeleton bone as a scene object (a utility bone set up on the unit's prefab), so effects
    /// can be placed on or parented to a body part. It follows its bone only while activated:
    /// every Activate(true) must be matched by one Activate(false).
    /// </summary>
    public class Bone : SkeletonUtilityBone
    {
        private int activeCount;

        public string Name
        {
            get { return boneName; }
        }

        public bool IsActive
        {
            get { return activeCount > 0; }
        }

        public void Activate(bool active = true)
        {
            if (active)
            {
                activeCount++;
            }
            else if (activeCount > 0)
            {
                activeCount--;
            }
            // A disabled utility bone is not moved with the skeleton.
            enabled = IsActive;
        }

        protected void Awake()
        {
            enabled = IsActive;
        }
    }
}
