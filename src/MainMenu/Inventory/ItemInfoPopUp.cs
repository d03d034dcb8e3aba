/*
 * Shows details for one inventory item and the actions allowed on it. Show either redirects chests
 * to the chest popup or records the item, sets which action buttons are visible and fills the
 * labels through RefreshInfo. Each action handler logs an event, then closes and hands the item to
 * the inventory panel, the blacksmith screens or the server. Selling asks for confirmation on
 * higher rarities and closes only when the server answers.
 */
namespace MainMenu.Inventory
{
	using System;
	using CymeVik;
	using Connection;
	using MainMenu.ItemsEnumerable;
	using UnityEngine;


	public class ItemInfoPopUp : ModalWindow<ItemInfoPopUp.ItemInfoPopUpContext>
	{
		public class ItemInfoPopUpContext
		{
			public readonly InventoryItem Item;
			public readonly bool IsEquipped;
			public readonly bool ShowOptionalButton;


			/// <summary>
			/// This shorthand shows the optional action buttons.
			/// </summary>
			public ItemInfoPopUpContext(InventoryItem inventoryItem, bool isEquipped)
				: this(inventoryItem, isEquipped, true)
			{ }

			public ItemInfoPopUpContext(InventoryItem inventoryItem, bool isEquipped, bool showOptionalButton)
			{
				Item = inventoryItem;
				IsEquipped = isEquipped;
				ShowOptionalButton = showOptionalButton;
			}
		}

		/// <summary>
		/// The item and the equipped flag are copied from the context in Show and stay set after
		/// Close.
		/// </summary>
		private InventoryItem inventoryItem;
		private bool IsEquipped;
		private SingleItemSlotAdapter<InventoryItem> iconAdapter;

		public UILabel NameLabel;
		public UILabel RarityLabel;
		public UILabel RequirementLabel;
		public UILabel SuitableHeroesLabel;
		public UILabel StatsLabel;
		public UILabel SpecialStatsLabel;
		public UILabel DiscriptionLabel;

		public UIButton EquipButton;
		public UIButton UpgradeButton;
		public UIButton DisassemblyButton;
		public UIButton MergeButton;
		public UIButton SellButton;

		public InventoryItemSlot Icon;
		public CostLabel CostLabel;

		public GameObject StatSection;

		public override void Show(ItemInfoPopUpContext context)
		{
			// While info popups are blocked, the call is ignored and no sound plays.
			if(PopupWindowManager.BlockInfoPopups)
				return;
			
			base.Show(context);

			inventoryItem = context.Item;
			IsEquipped = context.IsEquipped;

			// A chest is shown and then closed at once, handing over to the chest popup; the open
			// sound still plays.
			if(context.Item.Data.ItemType == InventoryItem.Type.Chest)
			{
				NavigationPanel.Instance.ChestPopup.ShowChestPopup(inventoryItem);

				Close();

				return;
			}

			ConnectionManager.Instance.LogEvent("Menu", "ItemInfoShow", inventoryItem.Data.ItemId, 0);
			// Each button appears only when its SelectedItemInfo check passes and the context
			// allows optional buttons.
			EquipButton.gameObject.SetActive(SelectedItemInfo.CanEquipItem(inventoryItem, IsEquipped) && context.ShowOptionalButton);
			SellButton.gameObject.SetActive(SelectedItemInfo.CanSellItem(inventoryItem, IsEquipped) && context.ShowOptionalButton);
			DisassemblyButton.gameObject.SetActive(SelectedItemInfo.CanDisassembleItem(inventoryItem, IsEquipped) && context.ShowOptionalButton);
			UpgradeButton.gameObject.SetActive(SelectedItemInfo.CanUpgradeItem(inventoryItem, IsEquipped) && context.ShowOptionalButton);
			MergeButton.gameObject.SetActive(SelectedItemInfo.CanMergeItem(inventoryItem, IsEquipped) && context.ShowOptionalButton);

			RefreshInfo();
		}

		protected void RefreshInfo()
		{
			if (inventoryItem == null)
				return;

			// Each refresh wraps the item in a new adapter for the icon slot.
			iconAdapter = new SingleItemSlotAdapter<InventoryItem>(inventoryItem);
			Icon.Init(iconAdapter);
			
			CostLabel.UpdateCost(inventoryItem.SellGoldAmount(), false);
			NameLabel.text = inventoryItem.NameString;
			RarityLabel.text = Localization.LocalizedItemRarity(inventoryItem.Rarity);
			RarityLabel.color = ItemsViewSettings.Instance.GetSlotColorForItem(inventoryItem.Rarity);
			StatsLabel.text = inventoryItem.StatsString;

			// These three labels are cleared so text from an earlier item does not remain where
			// the branches below leave them unset.
			RequirementLabel.text = string.Empty;
			SuitableHeroesLabel.text = string.Empty;
			SpecialStatsLabel.text = string.Empty;

			DiscriptionLabel.text = inventoryItem.DescriptionString;

			if ((inventoryItem.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
			{
				var equipmentInventoryItem = inventoryItem as EquipmentItem;
				var potionInventoryItem = inventoryItem as PotionItem;
				// Uses the equipment or potion minimum level, else 0; a level of 0 shows no
				// requirement line.
				int reqLevel = equipmentInventoryItem != null ? 
					equipmentInventoryItem.EquipmentData.MinLevel : 
					potionInventoryItem != null ? potionInventoryItem.PotionData.MinLevel : 0;
				if (reqLevel > 0)
				{
					// The shown level is one above the stored value: MinLevel 4 shows 5, and in
					// red when the active hero's Level is 3.
					RequirementLabel.text = string.Format(Localization.LocalizedString("UI_INVENTORY_ITEM_REQUIREMENTS"), reqLevel + 1);

					if (reqLevel > PlayerInfo.ActiveHero.Level)
						RequirementLabel.text = "[c][ff0000]" + RequirementLabel.text + "[-]";
				}
				SuitableHeroesLabel.text += GetHeroRequirmentString(equipmentInventoryItem);

				// This is a flag test, so any shared hero bit counts as suitable; otherwise the
				// hero line turns red.
				var suitsActiveHero = (equipmentInventoryItem.EquipmentData.SuitableHeroes & PlayerInfo.ActiveHero.HeroId) != 0;
				if (!suitsActiveHero)
					SuitableHeroesLabel.text = "[c][ff0000]" + SuitableHeroesLabel.text + "[-]";

				// For equipment these replace the generic stats string set above.
				StatsLabel.text = equipmentInventoryItem.StatsString;
				SpecialStatsLabel.text = equipmentInventoryItem.SpecialsString;
			}
			else if ((inventoryItem.Data.ItemType & InventoryItem.Type.Potions) != 0)
			{
				var potionData = inventoryItem.Data as PotionItemData;
				if(potionData.MinLevel > 0)
				{
					RequirementLabel.text = string.Format(Localization.LocalizedString("UI_INVENTORY_ITEM_REQUIREMENTS"), potionData.MinLevel + 1);

					if (potionData.MinLevel > PlayerInfo.ActiveHero.Level)
						RequirementLabel.text = "[c][ff0000]" + RequirementLabel.text + "[-]";
				}
			}
		}

		/// <summary>
		/// Builds a comma-separated, upper-cased list of localized class names for each HeroId flag
		/// set on the item, wrapped in the suitable-heroes format. The result is empty for a null
		/// item, for All, or when no flag matches.
		/// </summary>
		private string GetHeroRequirmentString(EquipmentItem item)
		{
			if (item == null)
				return string.Empty;

			string result = string.Empty;
			if (item.EquipmentData.SuitableHeroes == PlayerInfo.HeroId.All)
				return result;

			// Enum.GetValues returns values in ascending order, so names appear in enum order; All
			// is skipped so only individual classes are named.
			foreach (PlayerInfo.HeroId type in Enum.GetValues(typeof (PlayerInfo.HeroId)))
			{
				if (type == PlayerInfo.HeroId.All)
					continue;

				if ((item.EquipmentData.SuitableHeroes & type) != 0)
				{
					if (!string.IsNullOrEmpty(result))
						result += ", ";

					result += Localization.GetHeroClassName(type);
				}
			}

			if (!string.IsNullOrEmpty(result))
				result = string.Format(Localization.LocalizedString("UI_INVENTORY_ITEM_SUITABLE_HEROES"), result.ToUpper());

			return result;
		}

		public void Equip()
		{
			// Clicks that arrive while the popup is hidden are ignored.
			if(!IsShow)
				return;

			ConnectionManager.Instance.LogEvent("Menu", "ItemInfoEquip", inventoryItem.Data.ItemId, 0);

			bool isSuccess = false;

			// Upgradeable items go to an equipment slot and potions go by id, both with slot None.
			// Any other type stays unsuccessful and shows the cannot-equip error with the popup
			// left open.
			if ((inventoryItem.Data.ItemType & InventoryItem.Type.Upgradeable) != 0)
			{
				isSuccess = InventoryPanel.Instance.EquipItem(inventoryItem as EquipmentItem, EquipmentSlot.SlotType.None);
			}
			else if ((inventoryItem.Data.ItemType & InventoryItem.Type.Potions) != 0)
			{
				isSuccess = InventoryPanel.Instance.EquipPotion(inventoryItem.Data.ItemId, EquipmentSlot.PotionSlotType.None);
			}

			if (isSuccess)
				Close();
			else
				PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), Localization.LocalizedString("UI_ERROR_POPUP_CANT_EQUIP_MESSAGE"), null));
		}
		public void OnMergeButtonClick()
		{
			if(!IsShow)
				return;

			ConnectionManager.Instance.LogEvent("Menu", "ItemInfoMerge", inventoryItem.Data.ItemId, 0);
			// Closes before opening the blacksmith merge view with this item; Upgrade and
			// Disassemble follow the same pattern.
			Close();
			NavigationPanel.Instance.ShowBlacksmithOnMergeResources(inventoryItem);
		}
		public void Upgrade()
		{
			if (!IsShow)
				return;

			ConnectionManager.Instance.LogEvent("Menu", "ItemInfoUpgrade", inventoryItem.Data.ItemId, 0);
			Close();
			NavigationPanel.Instance.ShowBlacksmithOnUpgrade(inventoryItem);
		}

		public void Disassemble()
		{
			if (!IsShow)
				return;

			ConnectionManager.Instance.LogEvent("Menu", "ItemInfoDisassemble", inventoryItem.Data.ItemId, 0);
			Close();
			NavigationPanel.Instance.ShowBlacksmithOnDisassemble(inventoryItem);
		}

		public void Sell()
		{
			ConnectionManager.Instance.LogEvent("Menu", "ItemInfoSell", inventoryItem.Data.ItemId, (int)inventoryItem.Rarity);
			// Magic, Rare, Unique and Epic items need confirmation first; a no only logs and
			// leaves the popup open.
			if(inventoryItem.Rarity == ItemsDB.Rarity.Magic || inventoryItem.Rarity == ItemsDB.Rarity.Rare || inventoryItem.Rarity == ItemsDB.Rarity.Unique || inventoryItem.Rarity == ItemsDB.Rarity.Epic)
			{
				PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization. LocalizedString("UI_INVENTORY_ITEM_SELL_RARE_ITEM_CONFIRMATION_HEADER"), 
					Localization. LocalizedString("UI_INVENTORY_ITEM_SELL_RARE_ITEM_CONFIRMATION_MESSAGE"), 
					(bool result) => 
					{
						if(result)
						{
							ConnectionManager.Instance.LogEvent("Menu", "ItemInfoSellConfirm", inventoryItem.Data.ItemId, (int)inventoryItem.Rarity);
							DoSellItem();
						}
						else
						{
							ConnectionManager.Instance.LogEvent("Menu", "ItemInfoSellCancel", inventoryItem.Data.ItemId, (int)inventoryItem.Rarity);
						}
					}));
			}
			else
			{
				DoSellItem();
			}
		}
		
		private void DoSellItem()
		{
			// The popup stays open until the server replies.
			ConnectionManager.Instance.SellItem(new SellItemContext(inventoryItem.ItemGuid, onSellFinish));
		}
		
		private void onSellFinish(ConnectionHandlerContext answer)
		{
			// The popup closes either way. Only success refreshes the storage view, and a failure
			// is reported through Error with the error code.
			if (!answer.Success)
			{
				ProccessError(answer.ErrorCode);
			}
			else
			{
				InventoryPanel.Instance.RefreshStorage();
			}
			Close();
		}
		
		private void ProccessError(ErrorCode errorCode)
		{
			Error(string.Format("Operation is failed, error: {0}", errorCode));
		}
}
}
