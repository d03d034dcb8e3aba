/*
 * One screen position that shows a single speech bubble at a time. ShowBabble hides the current
 * bubble, then reuses or instantiates one Babble per CharacterBabble type. It puts the bubble at
 * the slot with a random tilt, detaches it and starts it. Update frees the slot once the active
 * bubble stops being active, so CharacterBabblesController can pick the slot again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gameplay.Scripts.Bubbles
{
    public class BabbleSlot : MonoBehaviourExt
    {
        public Babble ActiveBabble { get; private set; }
        public bool Using { get; private set; }

        public float DeflectionAngle = 15f;
        public float NegativeDeflectionAngle = -15f;

        /// <summary>
        /// One instance per bubble type per slot; once a type is cached, the prefab argument is
        /// ignored for it.
        /// </summary>
        private readonly Dictionary<CharacterBabble, Babble> babblesCashe = new Dictionary<CharacterBabble, Babble>();

        protected void Update()
        {
            // While Using is true, ActiveBabble is set, so this dereference depends on ShowBabble
            // setting both together.
            if (!Using || ActiveBabble.IsActive) return;
            ActiveBabble = null;
            Using = false;
        }

        public void ShowBabble(Babble prefab, CharacterBabble babbleType)
        {
            if (ActiveBabble != null)
            {
                ActiveBabble.Hide();
            }

            Using = true;
            Babble babble;

            if (!babblesCashe.TryGetValue(babbleType, out babble))
            {
                babble = InstantiateBubble(prefab);
                babblesCashe.Add(babbleType, babble);
            }

            ActiveBabble = babble;
            InitBabbale(ActiveBabble);

            ActiveBabble.StartShow();
        }

        private Babble InstantiateBubble(Babble prefabBabble)
        {
            return (Babble)Instantiate(prefabBabble);
        }

        private void InitBabbale(Babble babble)
        {
            // Parenting first makes the local rotation, position and scale relative to the slot.
            // Unparenting afterwards keeps that world pose while the bubble stops following the
            // slot.
            babble.transform.parent = transform;
            babble.transform.localRotation = GetRotation();
            babble.transform.localPosition = Vector3.zero;
            babble.transform.localScale = Vector3.one;
            babble.transform.parent = null;
        }

        private Quaternion GetRotation()
        {
            // With the defaults, the tilt is a random angle between -15 and 15 degrees about the Z
            // axis.
            var angle = Random.Range(NegativeDeflectionAngle, DeflectionAngle);
            var result = Quaternion.AngleAxis(angle, Vector3.forward);
            return result;
        }
    }
}
