/*
 * Keeps a page counter label and next/previous buttons in step with a paged source, re-reading it
 * every frame in Update. Subclasses supply the source through three abstract properties and carry
 * out page changes themselves. The base class reads CurrentPage and PageCount only after
 * SourceEnabled has returned true.
 */
using CymeVik;
using UnityEngine;

namespace MainMenu.Inventory
{
    public abstract class BasePageNavigator : MonoBehaviourExt {

        public UILabel PageCounter;
        public UIButton ButtonNext;
        public UIButton ButtonPrevious;

        protected void Awake()
        {
            CheckProperty(ButtonNext, "ButtonNext");
            CheckProperty(ButtonPrevious, "ButtonPrevious");
        }

        /// <summary>
        /// Runs every frame, so the label and buttons follow page changes made anywhere without any
        /// notification.
        /// </summary>
        protected void Update()
        {
            UpdateCounter();
            UpdateButton();
        }

        protected abstract bool SourceEnabled { get; }
        protected abstract int CurrentPage { get; }
        protected abstract int PageCount { get; }

        private void UpdateButton()
        {
            if (!SourceEnabled)
            {
                ButtonNext.SetState(UIButtonColor.State.Disabled, true);
                ButtonPrevious.SetState(UIButtonColor.State.Disabled, true);
                return;
            }

            // Pages are zero-based. With PageCount 3, CurrentPage 2 disables Next and CurrentPage
            // 0 disables Previous; with PageCount 0 both end up disabled.
            if (CurrentPage < PageCount - 1)
                ButtonNext.SetState(UIButtonColor.State.Normal, true);
            else
                ButtonNext.SetState(UIButtonColor.State.Disabled, true);

            if (CurrentPage > 0)
                ButtonPrevious.SetState(UIButtonColor.State.Normal, true);
            else
                ButtonPrevious.SetState(UIButtonColor.State.Disabled, true);
        }

        private void UpdateCounter()
        {
            // The counter label is optional, while both buttons are used unconditionally.
            if (PageCounter == null) return;
            if (!SourceEnabled)
            {
                PageCounter.text = string.Format("--/--");
                return;
            }

            // CurrentPage is shifted to a one-based number for display, so page 0 of 3 fills the
            // format with 1 and 3.
            PageCounter.text = string.Format(Localization.LocalizedString("UI_INVENTORY_PAGES_COUNTER"), CurrentPage + 1, PageCount);
        }

        public abstract void NextPage();
        public abstract void PreviousPage();
    }

}
