// Stand-in for the Spine runtime: Skeleton, Bone and Slot (hold the values set on them; nothing is posed or drawn).
using System.Collections.Generic;

namespace Spine
{
    public class Skeleton
    {
        readonly List<Bone> bones = new List<Bone>();
        readonly List<Slot> slotList = new List<Slot>();

        public SkeletonData Data { get; }

        internal Skin Skin { get; private set; }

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

        /// <summary>Takes the skin of that name from the data (made there if new).</summary>
        public void SetSkin(string skinName)
        {
            Skin = Data.FindSkin(skinName);
        }

        public void SetSlotsToSetupPose()
        {
            foreach (var slot in slots) slot.SetToSetupPose();
        }

        void Sync()
        {
            while (bones.Count < Data.Bones.Count) bones.Add(new Bone(Data.Bones[bones.Count]));
            while (slotList.Count < Data.Slots.Count)
            {
                var slotData = Data.Slots[slotList.Count];
                slotList.Add(new Slot(slotData, bones.Find(b => b.Data == slotData.BoneData)));
            }
        }
    }

    public class Bone
    {
        public BoneData Data { get; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }
        public float ScaleX { get; set; } = 1f;
        public float ScaleY { get; set; } = 1f;

        internal Bone(BoneData data) { Data = data; }
    }

    public class Slot
    {
        public SlotData Data { get; }
        public Bone Bone { get; }
        public float R { get; set; } = 1f;
        public float G { get; set; } = 1f;
        public float B { get; set; } = 1f;
        public float A { get; set; } = 1f;
        public Attachment Attachment { get; set; }

        internal Slot(SlotData data, Bone bone)
        {
            Data = data;
            Bone = bone;
        }

        /// <summary>White and without attachment: data with no files names no setup attachment or colour.</summary>
        internal void SetToSetupPose()
        {
            R = G = B = A = 1f;
            Attachment = null;
        }
    }
}
