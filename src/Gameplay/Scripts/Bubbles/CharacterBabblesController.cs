/*
 * Turns a bubble type into a shown bubble. Say takes the prefab for that type from Profiler and
 * gives it to the first slot whose Using flag is false. Slots are the direct children of
 * BabbleSlotsParent that carry a BabbleSlot, collected once in Awake. If every slot is busy, the
 * bubble is dropped without error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Scripts.Bubbles
{
    public class CharacterBabblesController : MonoBehaviourExt
    {
        public CharacterBabblesProfiler Profiler;
        public GameObject BabbleSlotsParent;

        protected readonly List<BabbleSlot> Slots = new List<BabbleSlot>();

        protected void Awake()
        {
            CheckProperty(Profiler, "Profiler");

            // Slots are collected only when CheckProperty accepts BabbleSlotsParent; otherwise the
            // list stays empty and Say shows nothing.
            if (CheckProperty(BabbleSlotsParent, "BabbleSlots"))
            {
                InitSlots();
            }
        }

        private void InitSlots()
        {
            Slots.Clear();

            // Only direct children count, and their hierarchy order decides which free slot is
            // tried first.
            for (var i = 0; i < BabbleSlotsParent.transform.childCount; i++)
            {
                var slot = BabbleSlotsParent.transform.GetChild(i).GetComponent<BabbleSlot>();

                if (slot != null)
                {
                    Slots.Add(slot);
                }
            }
        }

        public void Say(CharacterBabble babbleType)
        {
            var prefab = GetPrefab(babbleType);
            ShowBabble(prefab, babbleType);
        }

        private void ShowBabble(Babble prefab, CharacterBabble babbleType)
        {
            foreach (var slot in Slots)
            {
                // The first free slot wins; if none is free, the loop ends and nothing is shown.
                if (slot.Using) continue;

                slot.ShowBabble(prefab, babbleType);
                break;
            }
        }

        private Babble GetPrefab(CharacterBabble babbleType)
        {
            switch (babbleType)
            {
                case CharacterBabble.Crit:
                    return Profiler.Crit;
                case CharacterBabble.Block:
                    return Profiler.Block;
                case CharacterBabble.Immune:
                    return Profiler.Immune;
                case CharacterBabble.Emotion1:
                    return Profiler.Emotion1;
                case CharacterBabble.Emotion2:
                    return Profiler.Emotion2;
                case CharacterBabble.Dodge:
                    return Profiler.Dodge;
                // An unlisted type throws here, before any slot is touched.
                default:
                    throw new ArgumentOutOfRangeException("babbleType");
            }
        }
    }
}
