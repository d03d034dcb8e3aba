/*
 * Holds one inspector-assigned bubble prefab per CharacterBabble type, which
 * CharacterBabblesController.GetPrefab looks up by type.
 */
using UnityEngine;

namespace Gameplay.Scripts.Bubbles
{
    public class CharacterBabblesProfiler : MonoBehaviourExt
    {
        public Babble Crit;
        public Babble Block;
        public Babble Immune;
        public Babble Emotion1;
        public Babble Emotion2;
        public Babble Dodge;
    }
}
