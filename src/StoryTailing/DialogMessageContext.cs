/*
 * Holds a bubble's avatar anchor and its caption and text labels, which DialogMessage fills; Awake
 * checks that each is assigned.
 */
using UnityEngine;

namespace StoryTailing
{
    public class DialogMessageContext : MonoBehaviourExt
    {
        public GameObject AvatarAnchor;
        public UILabel LabelText;
        public UILabel LabelCaption;

        // Unity callbacks

        protected void Awake()
        {
            CheckProperty(AvatarAnchor, "AvatarAnchor");
            CheckProperty(LabelText, "LabelText");
            CheckProperty(LabelCaption, "LabelCaption");
        }
    }
}
