/*
 * Walks the player through equipping a weapon from the inventory in four waits: open the inventory
 * panel, select a chosen arms item, equip it, and leave the panel with the back button. Each step
 * shows a hint anchored to a MainMenuTutorial transform or an item slot and opens fade-out masks,
 * then closes them before the next step. Input is disabled during the run, and info popups are
 * blocked from Start until Cleanup. A skip during the first wait is logged and the tutorial
 * finishes at once; a skip at the end is logged before finishing.
 */
using System.Collections;
using CymeVik;
using Common.States;
using Connection;
using Miscellaneous.Scripts.Input;
using UnityEngine;

namespace Tutorial
{
    public class InventoryTutorial : TutorialStateBase<MainMenuTutorial, MenuTotorials>
    {
        public InventoryTutorial(MainMenuTutorial context) : base(context)
        {
        }

        /// <summary>
        /// Returns the first inventory item of arms type that the active hero can equip in its arms
        /// slot, or null when there is none. MainMenuTutorial uses the null case to decide that
        /// this tutorial is not needed.
        /// </summary>
        public static EquipmentItem GetTargetItem()
        {
            foreach (var item in PlayerInfo.Inventory.Items)
            {
                if (item.Data.ItemType == InventoryItem.Type.Arms &&
                    PlayerInfo.ActiveHero.CanEquipItem(item as EquipmentItem, EquipmentSlot.SlotType.Arms))
                {
                    return item as EquipmentItem;
                }
            }

            return null;
        }

        public override IEnumerator DoWork()
        {
            ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorInventoryEquip");
            Miscellaneous.Scripts.Input.InputManager.Instance.DisableInput = true;
            FadeOutScreen.SwitchMask(Mask.InventoryButton, true);
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_INVENTORY_1"), null, true), Context.InventoryButton);
            yield return WaitCondition.While(() => NavigationPanel.Instance.ShowedPanel != NavigationPanel.PanelId.Inventory && !IsSkipped);
            HideInfo();
            FadeOutScreen.SwitchMask(Mask.InventoryButton, false);

            if (IsSkipped)
            {
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Inventory");
                Miscellaneous.Scripts.Input.InputManager.Instance.DisableInput = false;
                yield return FinishTutorial(MenuTotorials.Inventory);
                yield break;
            }

            yield return CoroutineContinue;

            // The item is looked up again when this step runs, and its guid is copied so the mask
            // lambda can match inventory entries by guid.
            var targetItem = GetTargetItem();
            var targetItemGuid = targetItem.ItemGuid;
            FadeOutScreen.SwitchMask(Mask.InventoryFirstSlot, true);
            var target = NavigationPanel.Instance.PanelInventory.SetFadeoutMaskToItem((item) => item.ItemGuid == targetItemGuid);
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_INVENTORY_SELECT_THIS_ITEM"), null, false), target);
            // Waits until the panel's selected item is this same item instance.
            yield return WaitCondition.While(() => NavigationPanel.Instance.PanelInventory.SelectedItemInfo.SelectedItem != targetItem); 
            NavigationPanel.Instance.PanelInventory.HideFadeoutMaskToItem();
            HideInfo();

            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_INVENTORY_PRESS_EQUIP_BUTTON"), null, false), Context.EquipButton);
            Context.InventorySlide2.Visibility = true;
            FadeOutScreen.SwitchMask(Mask.InventoryHeroStat, true);
            FadeOutScreen.SwitchMask(Mask.InventoryItemStat, true);
            FadeOutScreen.SwitchMask(Mask.InventoryEquipButton, true);
            FadeOutScreen.SwitchMask(Mask.InventoryHeroArmSlot, true);
            // Ends as soon as any item occupies the hero's arms slot, not only the target item.
            yield return WaitCondition.While(() => PlayerInfo.ActiveHero.EquippedItem(EquipmentSlot.SlotType.Arms) == null);

            FadeOutScreen.SwitchMask(Mask.InventoryHeroStat, false);
            FadeOutScreen.SwitchMask(Mask.InventoryItemStat, false);
            FadeOutScreen.SwitchMask(Mask.InventoryEquipButton, false);
            FadeOutScreen.SwitchMask(Mask.InventoryHeroArmSlot, false);
            HideInfo();

            Context.PressBackButtonSlide.Visibility = true;
            Context.InventorySlide2.Visibility = false;
			FadeOutScreen.SwitchMask(Mask.MainMenuPanelBackButton, true);
            Context.ShowInfo(new TutorialMessagePopup.TutorialMessageContext(string.Empty, Localization.LocalizedString("UI_TUTORIAL_MENU_INVENTORY_BACK_BUTTON"), null, false));
            // Waits until the inventory panel closes or the tutorial is skipped.
            yield return WaitCondition.While(() => NavigationPanel.Instance.PanelInventory.IsShown() && !IsSkipped);
            HideInfo();

            Context.PressBackButtonSlide.Visibility = false;
            FadeOutScreen.SwitchMask(Mask.MainMenuPanelBackButton, false);

            FadeOutScreen.Instance.Hide();
            Miscellaneous.Scripts.Input.InputManager.Instance.DisableInput = false;
            
            if (IsSkipped)
            {
                ConnectionManager.Instance.LogEvent("Tutorial", "GPTutorSkip", "Inventory");
            }
            yield return FinishTutorial(MenuTotorials.Inventory);
        }

        /// <summary>
        /// Info popups stay blocked from Start until Cleanup, which sets the flag back to false.
        /// </summary>
        public override void Start()
        {
            base.Start();
            PopupWindowManager.BlockInfoPopups = true;
        }

        public override void Cleanup()
        {
            PopupWindowManager.BlockInfoPopups = false;
            base.Cleanup();
        }

    }
}
