/*
 * One side of the tutorial popup: Show activates it, starts a writer that feeds text into the
 * label, and plays the character's emotion; Update advances the writer once per frame until
 * MoveNext returns false.
 */
using UnityEngine;

namespace Tutorial
{
	public class TutorialMessagePopupContainer : MonoBehaviourExt
    {
        private TypeTextWriter typeTextProccess;
        public TutorialCharacterAnimator CharacterAnimator;
        public UILabel Text;

        protected void Awake()
        {
            CheckProperty(CharacterAnimator, "CharacterAnimator");
        }

        public void Show(string text)
        {
            gameObject.SetActive(true);
            if (Text != null)
            {
                // Cleared first so typing starts from empty; without a label no writer is created
                // and only the animation plays.
                Text.text = string.Empty;
                typeTextProccess = new TypeTextWriter(text, x => Text.text = x);    
            }
            CharacterAnimator.Emotion1();
        }

        protected void Update()
        {
            if (typeTextProccess != null)
            {
                if (!typeTextProccess.MoveNext())
                {
                    typeTextProccess = null;
                }
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
