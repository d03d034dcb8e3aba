// Stand-in for the Spine runtime: SkeletonData and its parts; with no data files, a slot, skin or animation asked for by name is made then and kept (an animation lasts 1 s and keys no events).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class SkeletonData
    {
        /// <summary>Seconds that an animation made on demand lasts.</summary>
        internal const float DefaultAnimationDuration = 1f;

        readonly AttachmentLoader attachmentLoader;
        internal readonly List<SlotData> Slots = new List<SlotData>();
        internal readonly List<Animation> Animations = new List<Animation>();

        public List<Skin> Skins { get; } = new List<Skin>();

        internal SkeletonData(AttachmentLoader attachmentLoader)
        {
            this.attachmentLoader = attachmentLoader;
        }

        /// <summary>The skin of that name, made empty the first time it is asked for; null for no name.</summary>
        public Skin FindSkin(string skinName)
        {
            if (string.IsNullOrEmpty(skinName)) return null;
            foreach (var skin in Skins)
                if (skin.Name == skinName) return skin;
            var made = new Skin(skinName, attachmentLoader);
            Skins.Add(made);
            return made;
        }

        /// <summary>The index of the slot of that name, made the first time; -1 for no name.</summary>
        public int FindSlotIndex(string slotName)
        {
            if (string.IsNullOrEmpty(slotName)) return -1;
            for (int i = 0; i < Slots.Count; i++)
                if (Slots[i].Name == slotName) return i;
            Slots.Add(new SlotData(slotName));
            return Slots.Count - 1;
        }

        /// <summary>The animation of that name, made with the default duration the first time; null for no name.</summary>
        internal Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName)) return null;
            foreach (var animation in Animations)
                if (animation.name == animationName) return animation;
            var made = new Animation(animationName, DefaultAnimationDuration);
            Animations.Add(made);
            return made;
        }
    }

    public class SlotData
    {
        public string Name { get; }

        internal SlotData(string name)
        {
            Name = name;
        }
    }

    public class Animation
    {
        public readonly string name;
        internal readonly float duration;

        internal Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }
    }

    public class EventData
    {
        public string Name { get; }

        EventData() { }
    }

    /// <summary>Attachments by slot index and name; one not held yet is asked of the asset's loader as a region and kept.</summary>
    public class Skin
    {
        readonly AttachmentLoader attachmentLoader;
        readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

        public string Name { get; }

        internal Skin(string name, AttachmentLoader attachmentLoader)
        {
            Name = name;
            this.attachmentLoader = attachmentLoader;
        }

        /// <summary>Null when there is no loader or the loader finds nothing of that name.</summary>
        public Attachment GetAttachment(int slotIndex, string name)
        {
            var key = new KeyValuePair<int, string>(slotIndex, name);
            if (attachments.TryGetValue(key, out var attachment)) return attachment;
            if (attachmentLoader == null || slotIndex < 0 || string.IsNullOrEmpty(name)) return null;
            attachment = attachmentLoader.NewRegionAttachment(this, name, name);
            if (attachment != null) attachments[key] = attachment;
            return attachment;
        }
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; }

        public AnimationStateData(SkeletonData skeletonData)
        {
            if (skeletonData == null) throw new ArgumentNullException(nameof(skeletonData));
            SkeletonData = skeletonData;
        }
    }
}
