/*
 * Points the player at the first equipped health potion slot while play is frozen, then waits
 * until the Potion tutorial is reported complete or is skipped. The slot index found in DoWork
 * goes to MovePotionSlotMask, and the state ends at once if no slot transform comes back. The
 * private FinishTutorial undoes the masks, gamepad lock, time freeze and fade, and picks how to
 * finish from potionUse.
 */
using Common.States;
using Gameplay.Scripts.Bubbles;
using UnityEngine;

namespace Tutorial
{
    public class PotionTutorialPart2 : TutorialStateBase<GamePlayTutorial, GameTutorial>
    {
        public PotionTutorialPart2(GamePlayTutorial context) : base(context)
        {
        }

        private float timeScale;
        /// <summary>
        /// Set only when the connection wrapper reports the Potion tutorial complete; it decides
        /// how the private FinishTutorial ends the state.
        /// </summary>
        private bool potionUse = false;

        public override System.Collections.IEnumerator DoWork()
        {
            // healthPotionSlot stays -1 if no equipped potion is a health potion; i counts every
            // slot, empty ones included, so the index matches the slot position.
            int healthPotionSlot = -1;
            int i = -1;
            foreach (var potionInfo in GameLoader.Game.SpawnedPlayer.EquippedPotions)
            {
                ++i;
                if (potionInfo != null && potionInfo.PotionData.Type == PotionItemData.PotionType.Health)
                {
                    healthPotionSlot = i;
                    break;
                }
            }

            // ставим указку на панельку
            Transform potionSlotTransform = Context.MovePotionSlotMask(healthPotionSlot);
            // Unity's bool test treats a null or destroyed transform as missing; the state then
            // ends before any mask, freeze or fade is applied.
            if (!potionSlotTransform)
            {
                NextGameState = new EmptyState();
                yield break;
            }
            SwitchMask(Mask.PotionGameplaySlot, true);
            SwitchMask(Mask.HeroLifeBar, true);
            GameLoader.Game.UI.HUD.Gamepad.Disable = true;
            // The current scale is saved before it is set to 0, so FinishTutorial can restore it.
            timeScale = Time.timeScale;
            FadeOutScreen.Instance.Show();
            Time.timeScale = 0;
            
            var co = ShowMessageWindow(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_POTIONS_1"));
            while (co.MoveNext())
            {
                if (IsSkipped)
                {
                    Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Potion");
                    // On skip the message window is closed before the shared cleanup runs.
                    CloseMessageWindow();
                    yield return FinishTutorial();
                    yield break;
                }
                yield return CoroutineContinue;
            }
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, CymeVik.Localization.LocalizedString("UI_TUTORIAL_GAMEPLAY_POTIONS_2"), null, true), potionSlotTransform);
            // The target arrow is mirrored on x while it points at the slot and is flipped back
            // before the popup closes.
            Context.ChangeTargetArrowScale(new Vector3(-1f, 1f, 1f));
            while (!IsSkipped)
            {
                // Completion is polled on each step from TutorialConnectionWraper rather than from
                // player input.
                if (TutorialConnectionWraper.CheckComplete(GameTutorial.Potion))
                {
                    potionUse = true;
                    break;
                }
                yield return CoroutineContinue;
            }
            if (IsSkipped)
            {
                Connection.ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Potion");
            }
            Context.ChangeTargetArrowScale(new Vector3(1f, 1f, 1f));
            
            Context.HideInfo();
            yield return FinishTutorial();
        }

        private System.Collections.IEnumerator FinishTutorial()
        {
            SwitchMask(Mask.PotionGameplaySlot, false);
            SwitchMask(Mask.HeroLifeBar, false);
            GameLoader.Game.UI.HUD.Gamepad.Disable = false;
            // When the wrapper has already reported the Potion tutorial complete, only the next
            // state is set; otherwise completion is recorded through the base FinishTutorial.
            if (!potionUse)
            {
                yield return FinishTutorial(GameTutorial.Potion);
            }
            else
            {
                NextGameState = new EmptyState();
            }

            // Time scale and fade are restored last, after either finishing branch.
            Time.timeScale = timeScale;
            FadeOutScreen.Instance.Hide();
        }
    }
}
