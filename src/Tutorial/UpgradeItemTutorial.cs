/*
 * Leads the player through upgrading the equipped weapon at the blacksmith. The steps are: open
 * the blacksmith panel, switch to the upgrade view, select the weapon, upgrade it with gold, read
 * a message about crystals, go back to the blacksmith menu and finally leave the panel. Each step
 * shows a fade-out mask with a slide or hint, waits on a panel state, then hides them again.
 * Upgrade completion arrives through the UpgradeDone event subscribed in Start, which sets
 * upgradeDone. Without an equipped weapon, or on a skip at the first step, the tutorial logs a
 * skip and finishes at once.
 */
using System.Collections;
using System.Diagnostics;
using CymeVik;
using Common.States;
using Connection;
using Debug = UnityEngine.Debug;

namespace Tutorial
{
    public class UpgradeItemTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {
        /// <summary>
        /// Set by ItemUpgradeDone; Play creates a new instance each time, so it starts false.
        /// </summary>
        private bool upgradeDone;

        public UpgradeItemTutorial(MainMenuTutorial context) : base(context)
        {
        }

        public override IEnumerator DoWork()
        {
            // The weapon is read once, and its guid drives both the slot mask and the selection
            // wait.
            EquipmentItem equippedArms = PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Arms);
            if (equippedArms == null)
            {
                Debug.LogError("no equipped weapon!");
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Upgrade");
                yield return FinishTutorial(MenuTotorials.BlackSmithUpgrade);
                yield break;
            }
            ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorBlacksmithUpgrade");
            
            Miscellaneous.Scripts.Input.InputManager.Instance.DisableInput = true;
            FadeOutScreen.SwitchMask(Mask.BlacksmithButton, true);
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_UPGRADE1_1"), null), Context.BlacksmithButton);
            yield return WaitCondition.While(() => NavigationPanel.Instance.ShowedPanel != NavigationPanel.PanelId.Blacksmith && !IsSkipped);
            HideInfo();
            FadeOutScreen.SwitchMask(Mask.BlacksmithButton, false);

            if (IsSkipped)
            {
                Miscellaneous.Scripts.Input.InputManager.Instance.DisableInput = false;
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Upgrade");
                yield return FinishTutorial(MenuTotorials.BlackSmithUpgrade);
                yield break;
            }	
            
            FadeOutScreen.Instance.Show();
            Context.UpgradeItemSlide1.Visibility = true;
            // Waits until the panel switches to its upgrade view or the tutorial is skipped.
            yield return WaitCondition.While(() => NavigationPanel.Instance.BlacksmithPanel.MenuType !=  MainMenuBlacksmithPanel.ContainerType.Upgrade && !IsSkipped);
            Context.UpgradeItemSlide1.Visibility = false;
            var anchor = NavigationPanel.Instance.BlacksmithPanel.UpgradeItem.SetFadeoutMaskToItem(equippedArms.ItemGuid);

            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_UPGRADE2_SELECT_ITEM"), null, false), anchor);
            FadeOutScreen.Instance.Show();
            FadeOutScreen.SwitchMask(Mask.UpgradeItemTableSlot, true);
            
            yield return WaitCondition.While(() => NavigationPanel.Instance.BlacksmithPanel.UpgradeItem.SelectedItemGuid != equippedArms.ItemGuid && !IsSkipped);

            FadeOutScreen.SwitchMask(Mask.UpgradeItemTableSlot, false);
            HideInfo();
            // Info popups are unblocked only for the gold-upgrade step, so the player can inspect
            // the item or the resources. They are blocked again after the loop below.
            PopupWindowManager.BlockInfoPopups = false;

            // Repeats until an upgrade finishes or the tutorial is skipped. Each pass shows the
            // gold hint; if the player opened an item or resource info popup instead, it masks
            // that popup and waits for it to close before showing the hint again. Example: opening
            // the item info once runs the loop twice.
            while (!IsSkipped && !upgradeDone)
            {
                FadeOutScreen.Instance.Show();
                Context.UpgradeItemSlide2.Visibility = true;
                Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_UPGRADE3_UPGRADE_WITH_GOLD"), null, true), Context.UpgradeWithGoldButton);
                yield return WaitCondition.While(() => !upgradeDone && !IsSkipped && !PopupWindowManager.Instance.ItemInfoPopup.IsShow && !PopupWindowManager.Instance.ResourceInfoPopup.IsShow);
                Context.UpgradeItemSlide2.Visibility = false;
                Context.HideInfo();
                if (PopupWindowManager.Instance.ItemInfoPopup.IsShow || PopupWindowManager.Instance.ResourceInfoPopup.IsShow)
                {
                    FadeOutScreen.Instance.Show();
                    FadeOutScreen.SwitchMask(Mask.ItemInfoPopup, true);
                    yield return WaitCondition.While(() => !IsSkipped && (PopupWindowManager.Instance.ItemInfoPopup.IsShow || PopupWindowManager.Instance.ResourceInfoPopup.IsShow));
                    FadeOutScreen.SwitchMask(Mask.ItemInfoPopup, false);
                }
            }

            // Blocked again for the remaining steps, matching what Start set.
            PopupWindowManager.BlockInfoPopups = true;

            Context.ShowMessageWindow(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_UPGRADE3_UPGRADE_WITH_CRYSTALS"), null, true));
            FadeOutScreen.Instance.Show();
            Context.UpgradeItemSlide3.Visibility = true;
            // Waits until the message window is closed or the tutorial is skipped.
            yield return WaitCondition.While(()=> !IsSkipped && Context.MessageWindow.IsShow);
            Context.UpgradeItemSlide3.Visibility = false;
            Context.MessageWindow.Close();

            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_UPGRADE3_GO_BACK"), null, false));
            FadeOutScreen.Instance.Show();
            Context.PressBackButtonSlide.Visibility = true;
            FadeOutScreen.SwitchMask(Mask.MainMenuPanelBackButton, true);
            // Waits for the blacksmith panel to return to its menu view or for a skip.
            yield return WaitCondition.While(() => NavigationPanel.Instance.BlacksmithPanel.MenuType != MainMenuBlacksmithPanel.ContainerType.Menu && !IsSkipped);
            Context.PressBackButtonSlide.Visibility = false;
            FadeOutScreen.SwitchMask(Mask.MainMenuPanelBackButton, false);

            Context.HideInfo();
            Context.ShowAvatar(true);
            FadeOutScreen.Instance.Show();
            FadeOutScreen.SwitchMask(Mask.MainMenuPanelBackButton, true);
            Context.UpgradeItemSlide4.Visibility = true;
            Context.PressBackButtonSlide.Visibility = true;
            // Ends when the avatar closes, the blacksmith panel is hidden, the panel leaves its
            // menu view, or the tutorial is skipped.
            yield return WaitCondition.While(()=> !IsSkipped && Context.TutorialAvatar.IsShow && 
                                                    (NavigationPanel.Instance.BlacksmithPanel.IsShown()) &&
                                                    NavigationPanel.Instance.BlacksmithPanel.MenuType == MainMenuBlacksmithPanel.ContainerType.Menu);
            Context.UpgradeItemSlide4.Visibility = false;
            Context.PressBackButtonSlide.Visibility = false;
            FadeOutScreen.SwitchMask(Mask.MainMenuPanelBackButton, false);
            Context.HideAvatar();

            // Slides 1 to 3 are hidden again here, whichever earlier step last set them.
            Context.UpgradeItemSlide1.Visibility = false;
            Context.UpgradeItemSlide2.Visibility = false;
            Context.UpgradeItemSlide3.Visibility = false;

            FadeOutScreen.Instance.Hide();
            Miscellaneous.Scripts.Input.InputManager.Instance.DisableInput = false;
            
            if (IsSkipped)
            {
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Upgrade");
            }
            yield return FinishTutorial(MenuTotorials.BlackSmithUpgrade);
        }

        /// <summary>
        /// Blocks info popups and subscribes to upgrade completion; Cleanup undoes both and leaves
        /// popups unblocked.
        /// </summary>
        public override void Start()
        {
            base.Start();
            PopupWindowManager.BlockInfoPopups = true;
            NavigationPanel.Instance.BlacksmithPanel.UpgradeItem.UpgradeDone += ItemUpgradeDone;
        }

        public override void Cleanup()
        {
            PopupWindowManager.BlockInfoPopups = false;
            NavigationPanel.Instance.BlacksmithPanel.UpgradeItem.UpgradeDone -= ItemUpgradeDone;
            base.Cleanup(); ;
        }

        /// <summary>
        /// Any upgraded item sets the flag, not only the equipped weapon.
        /// </summary>
        private void ItemUpgradeDone(EquipmentItem upgradedItem)
        {
            upgradeDone = true;
        }
    }
}
