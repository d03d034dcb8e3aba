/*
 * Base for coroutine tutorial states bound to a TutorialBase context. Message windows return an
 * iterator that yields CoroutineContinue each frame until ClosePopupCallback sets IsPopupClose;
 * callers step it with MoveNext so they can also check IsSkipped. FinishTutorial waits for the
 * connection to go idle, switches to EmptyState, asks the context to mark the tutorial complete
 * and waits for CompleteCallback. Start shows the skip button and Cleanup hides it.
 */
using System.Collections;
using Common.States;
using Connection;
using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{
    public abstract class TutorialStateBase<TResourceProvider, TTutorialType> : StateBase<TResourceProvider>
        where TResourceProvider : TutorialBase<TTutorialType>
    {
        protected TutorialStateBase(TResourceProvider context) : base(context)
        {

        }

        /// <summary>
        /// Yielded from DoWork to go on in the next frame.
        /// </summary>
        protected const int CoroutineContinue = 0;

        /// <summary>
        /// One flag for every popup: ShowInfo, ShowTargetArrow and ShowMessageWindow each reset it,
        /// so it tracks only the latest one shown.
        /// </summary>
        protected bool IsPopupClose;

        protected bool IsCompleteCallback;
        protected bool IsSkipped
        {
            // Read fresh on each access, so waits see a skip as soon as it happens.
            get { return Context.SkipTutorialButton.Skipped; }
        }

        protected void ClosePopupCallback()
        {
            IsPopupClose = true;
        }

        protected void CompleteCallback()
        {
            IsCompleteCallback = true;
        }

        protected virtual IEnumerator FinishTutorial(TTutorialType type)
        {
            yield return WaitCondition.While(() => ConnectionManager.Instance.IsInProgress);
            NextGameState = new EmptyState();
            // Reset before the request, so a callback that fires at once inside
            // MakeTutorialCompleted is not overwritten and lost.
            IsCompleteCallback = false;
            Context.MakeTutorialCompleted(type, CompleteCallback);

            while (!IsCompleteCallback)
            {
                yield return CoroutineContinue;
            }
        }

        protected void ShowInfo(string header, string text, Transform target)
        {
            IsPopupClose = false;
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(header, text, ClosePopupCallback), target);
        }

        protected void ShowTargetArrow(Transform target)
        {
            IsPopupClose = false;
            // Shows only the arrow, with the fade at its standard alpha.
            FadeOutScreen.Instance.SetAlpha(FadeOutScreen.Instance.StandartAlpha);
            Context.ShowInfo(target);
        }

        protected void ShowTargetArrow(Vector3 pos)
        {
            IsPopupClose = false;
            FadeOutScreen.Instance.SetAlpha(FadeOutScreen.Instance.StandartAlpha);
            Context.ShowInfo(pos);
        }

        protected void HideInfo()
        {
            Context.HideInfo();
        }

        protected IEnumerator ShowMessageWindow(string header, string text)
        {
            // Shorter overloads fill in StandartAlpha and a left-hand window.
            return ShowMessageWindow(header, text, FadeOutScreen.Instance.StandartAlpha);
        }

        protected IEnumerator ShowMessageWindow(string header, string text, bool isRightPosition)
        {
            return ShowMessageWindow(header, text, FadeOutScreen.Instance.StandartAlpha, isRightPosition);
        }

        protected IEnumerator ShowMessageWindow(string header, string text, float fadeoutAlpha)
        {
            return ShowMessageWindow(header, text, fadeoutAlpha, false);
        }

        protected IEnumerator ShowMessageWindow(string header, string text, float fadeoutAlpha, bool isRightPosition)
        {
            // This is an iterator, so nothing here runs until the caller's first MoveNext; the
            // window opens on that call.
            IsPopupClose = false;
            Context.ShowMessageWindow(new TutorialMessagePopup.TutorialMessageContext(header, text, ClosePopupCallback, isRightPosition));
            FadeOutScreen.Instance.SetAlpha(fadeoutAlpha);

            while (!IsPopupClose)
            {
                yield return CoroutineContinue;
            }
        }

        public void CloseMessageWindow()
        {
            Context.MessageWindow.Close();
        }

        protected void SwitchMask(Mask mask, bool visibility)
        {
            FadeOutScreen.SwitchMask(mask, visibility);
        }

        protected void SwitchMask(Mask[] masks, bool visibility)
        {
            foreach (var mask in masks)
            {
                FadeOutScreen.SwitchMask(mask, visibility);
            }
        }

        /*
         * override methods
         */

        public override void Start()
        {
            // The skip button is shown before the base Start runs.
            Context.SkipTutorialButton.Show();
            base.Start();
        }

        public override void Cleanup()
        {
            Context.SkipTutorialButton.Hide();
            base.Cleanup();
        }
    }
}
