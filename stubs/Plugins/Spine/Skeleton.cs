// Stand-in for the Spine runtime: Skeleton and Slot (hold the values set on them; nothing is posed or drawn).
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        readonly List<Slot> slotList = new List<Slot>();

        public SkeletonData Data { get; }

        public Skeleton(SkeletonData data)
        {
            Data = data;
            Sync();
        }

        /// <summary>One slot per slot of the data, in its order; slots the data made since are added on reading.</summary>
        public List<Slot> slots
        {
            get
            {
                Sync();
                return slotList;
            }
        }

        /// <summary>Nothing is drawn here, so the skin the skeleton wears changes nothing.</summary>
        public void SetSkin(string skinName)
        {
        }

        public void SetSlotsToSetupPose()
        {
            foreach (var slot in slots) slot.SetToSetupPose();
        }

        void Sync()
        {
            while (slotList.Count < Data.Slots.Count) slotList.Add(new Slot());
        }
    }

    public class Slot
    {
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
        public Attachment Attachment { get; set; }

        internal Slot()
        {
        }

        /// <summary>White and without attachment: data with no files names no setup attachment or colour.</summary>
        internal void SetToSetupPose()
        {
            R = G = B = A = 1f;
            Attachment = null;
        }
    }
}
