/*
 * Animates one dialog bubble. Show fills the avatar and caption, plays ShowTween and then types
 * the text; each later MoveToNextPosition plays the next of three phase tweens, and the last one
 * hides the bubble. The tween finish callbacks registered in Awake move the bubble between these
 * states. InAnimation stays true until the current tween, or the typing after ShowTween, is done.
 * Dialog polls InAnimation and IsVisible to know when to continue and which bubbles to destroy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace StoryTailing
{
    [RequireComponent(typeof(DialogMessageContext))]
    public class DialogMessage : MonoBehaviourExt 
    {
        public UITweener ShowTween;
        public UITweener Phase1, Phase2, Phase3;
        public string VisibleTextColor;
        public string InvisibleTextColor;
        public const string CharacterNameString = "{CharacterName}";
        public const string CharacterRoleString = "Berserker";
        public bool InverseAvatar = false;

        protected DialogMessageContext Context;
        protected DialogContext.Message Message;
        
        private readonly List<UITweener> phaseTweeners = new List<UITweener>();
        private int curTweenerIndex = 0;
        private TypeTextWriter typeTextWriter;
        private bool typingText = false;

        public bool IsInit { get; private set; }
        /// <summary>
        /// curTweenerIndex starts at -1 and moves become 0, 1, 2. Visibility ends at 2, since 2 + 1
        /// is not below the three phases.
        /// </summary>
        public bool IsVisible { get { return curTweenerIndex + 1 < phaseTweeners.Count; } }
        public bool InAnimation { get; private set; }

        // Unity callbacks

        protected void Awake()
        {
            CheckProperty(ShowTween, "ShowTween");
            CheckProperty(Phase1, "Phase1");
            CheckProperty(Phase2, "Phase2");
            CheckProperty(Phase3, "Phase3");
            ShowTween.onFinished.Add(new EventDelegate(ShowAnimationEnd));

            Phase1.onFinished.Add(new EventDelegate(MoveAniamtionEnd));
            Phase2.onFinished.Add(new EventDelegate(MoveAniamtionEnd));
            Phase3.onFinished.Add(new EventDelegate(MoveAniamtionEnd));

            phaseTweeners.Add(Phase1);
            phaseTweeners.Add(Phase2);
            phaseTweeners.Add(Phase3);
        }

        protected void Update()
        {
            if (typingText)
            {
                // The writer is stepped once per frame while typing. When it has no steps left,
                // the bubble counts as settled.
                if (typeTextWriter.MoveNext() == false)
                {
                    typingText = false;
                    InAnimation = false;
                }
            }
        }

        // Public methods
   
        public void Show(DialogContext.Message message)
        {
            Message = message;
            InitContext();
            string text = Message.Text.Replace(CharacterNameString, PlayerInfo.ActiveHero.HeroName);
            typeTextWriter = new TypeTextWriter(text,
                delegate(string x)
                {
                    Context.LabelText.text = x;
                }, VisibleTextColor, InvisibleTextColor);
            PlayAnimation(ShowTween);
            // Typing starts only after ShowTween finishes (ShowAnimationEnd), and -1 marks that no
            // phase move has happened yet.
            curTweenerIndex = -1;
            InAnimation = true;
            typingText = false;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        // Private methods
        private void InitContext()
        {
            Context = GetComponent<DialogMessageContext>();
            if (Context != null) IsInit = true;
            RefreshContext();
        }

        private void RefreshContext()
        {
            if (!IsInit) return;
            RefereshAvatar();
            // A speaker named Berserker is captioned with the player's hero name; other names are
            // localized.
            Context.LabelCaption.text = Message.RoleName == CharacterRoleString? PlayerInfo.ActiveHero.HeroName : CymeVik.Localization.LocalizedStoryCharacterName(Message.RoleName);
            Context.LabelText.text = string.Empty;
        }

        private void RefereshAvatar()
        {
            // Avatars left from earlier use of the anchor are removed before the new one is added.
            foreach (Transform child in Context.AvatarAnchor.transform)
                Destroy(child.gameObject);
            GameObject prefab = DialogManager.Instance.GetAvatar(Message.RoleName, Message.RoleEmotion);
            GameObject avatar = Instantiate(prefab) as GameObject;
            avatar.transform.parent = Context.AvatarAnchor.transform;
            avatar.transform.localPosition = Vector3.zero;
            avatar.transform.localRotation = Quaternion.identity;
            if (InverseAvatar)
            {
                // A negative x scale mirrors the avatar for bubbles set to face the other way.
                avatar.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                avatar.transform.localScale = Vector3.one;
            }
            if(avatar.GetComponent<UIWidget>() != null)
                avatar.GetComponent<UIWidget>().depth = 10;
        }

        public void MoveToNextPosition()
        {
            curTweenerIndex++;
            PlayAnimation(phaseTweeners[curTweenerIndex]);
            InAnimation = true;
        }

        void ShowAnimationEnd()
        {
            typingText = true;
        }

        void MoveAniamtionEnd()
        {
            InAnimation = false;
            // After the third phase IsVisible is false and the bubble deactivates itself; Dialog
            // then destroys it.
            if (!IsVisible) Hide();
        }

        public void SkipAnimation()
        {
            if(!InAnimation) return;
            // If ShowTween is still playing, it is snapped to its end and InAnimation is cleared.
            // In the show stage the full text is written either way. If typing had begun, Update
            // clears InAnimation once the writer reports no more steps.
            if (curTweenerIndex < 0)
            {
                if (!typingText)
                {
                    ShowTween.enabled = false;
                    ShowTween.Sample(1.0f, true);
                    MoveAniamtionEnd();
                }
                typeTextWriter.ImmediatelyWriteAll();
            }
            else
            {
                phaseTweeners[curTweenerIndex].enabled = false;
                phaseTweeners[curTweenerIndex].Sample(1.0f, true);
                MoveAniamtionEnd();
            }
        }

        void PlayAnimation(UITweener tweener)
        {
            tweener.enabled = true;
            tweener.PlayForward();
        }
    }
}
