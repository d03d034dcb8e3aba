/*
 * Switches a UI element between two states by playing NGUI tweeners: the tweens of the state being
 * left play in reverse, then those of the state being entered play forward. One coroutine runs
 * both phases and flips isFirstState once the entering tweens have finished. While it runs,
 * isTransition makes Switch and SwitchSilence ignore requests. Only Switch, which a click reaches
 * through OnClick, reports the new state to the callback given to Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CymeVik;
using UnityEngine;

namespace MainMenu.Inventory
{
    [AddComponentMenu("GR-Share/AnimatedToggle")]
    public class GRAnimatedToggle : MonoBehaviourExt
    {
        /// <summary>
        /// Kept so SwitchSilenceForce can stop the running animation before starting another one.
        /// </summary>
        private IEnumerator curAnimation;
        private bool isFirstState = false;
        private bool isTransition = false;
        private System.Action<bool, GRAnimatedToggle> switchCallback;
        

        public List<UITweener> FirstStateObjects = new List<UITweener>();
        public List<UITweener> SecondStateObjects = new List<UITweener>();

        public bool ParalelAnimationState;
        public bool ProhibetenToFirstState;

        public void Init(System.Action<bool, GRAnimatedToggle> switchCallback, bool isFirst)
        {
            Init(switchCallback);
            // isFirstState is set to the opposite of the target, so the following SwitchSilence
            // always animates into the requested state instead of returning early.
            this.isFirstState = !isFirst;
            SwitchSilence(isFirst);
        }

        public void Init(System.Action<bool, GRAnimatedToggle> switchCallback)
        {
            this.switchCallback = switchCallback;
        }

        public void Switch()
        {
            if (isTransition)
                return;
            // With ProhibetenToFirstState set, Switch cannot move a toggle in the second state
            // back to the first.
            if (!isFirstState && ProhibetenToFirstState)
                return;
            StartAnimation(true);
            
        }

        public void SwitchSilence(bool isFirst)
        {
            if (isTransition)
                return;
            if (isFirstState == isFirst)
                return;
            // The animation flips whatever state it starts from, so the flag is set to the
            // opposite of the target first. For example, isFirst true sets it false; the coroutine
            // then leaves the second state, enters the first, and sets it true.
            isFirstState = !isFirst;
            StartAnimation(false);
        }

        public void SwitchSilenceForce(bool isFirst)
        {
            if (curAnimation != null)
                StopCoroutine(curAnimation);
            // Unlike SwitchSilence, this neither checks isTransition nor compares states, so it
            // always replays the transition into the target.
            isFirstState = !isFirst;
            StartAnimation(false);
        }

        private void StartAnimation(bool invokeSwitch)
        {
            curAnimation = SwitchAnimation(invokeSwitch);
            StartCoroutine(curAnimation);
        }

        private IEnumerator SwitchAnimation(bool invokeSwitch)
        {
            isTransition = true;
            List<UITweener> offTweens;
            List<UITweener> onTweens;
            if (isFirstState)
            {
                offTweens = FirstStateObjects;
                onTweens = SecondStateObjects;
            }
            else
            {
                offTweens = SecondStateObjects;
                onTweens = FirstStateObjects;
            }
            foreach (var tween in offTweens)
            {
                tween.PlayReverse();
            }

            bool isEnd = false;

            // Waiting ends once no leaving tween is enabled, which the loop treats as finished.
            // With ParalelAnimationState set, the entering tweens start in the same frame instead.
            while (!isEnd && !ParalelAnimationState)
            {
                isEnd = true;
                foreach (var tween in offTweens)
                {
                    if (tween.enabled)
                    {
                        isEnd = false;
                        break;
                    }
                }
                yield return 0;
            }

            if (invokeSwitch && switchCallback != null)
                switchCallback(!isFirstState, this);
            
            foreach (var tween in onTweens)
            {
                tween.PlayForward();
            }

            isEnd = false;
            while (!isEnd)
            {
                isEnd = true;
                foreach (var tween in onTweens)
                {
                    if (tween.enabled)
                    {
                        isEnd = false;
                        break;
                    }
                }
                // Yielding after each check means this loop lasts at least one frame, even when
                // every tween is already done or the list is empty.
                yield return 0;
            }

            isFirstState = !isFirstState;

            isTransition = false;
        }

        void OnClick()
        {
            Switch();
        }
    }




}
