/*
 * Crystal-priced offer to buy inventory slots, built on the base buy flow. Each step logs an
 * analytics event with the current available slot count. The purchase goes to the server, and a
 * failed reply shows an error whose OK reopens this popup.
 */
namespace MainMenu.Inventory
{
	using CymeVik;
	using Connection;
	using UnityEngine;

	public class BuyInvetorySlotPopup : BaseBuyPopup<BuyInvetorySlotPopup.PopupContext>
	{
		public UILabel Text;

		protected override void Awake()
		{
			base.Awake();
			CheckProperty(Text, "Text");
		}

		public override void Show(BuyInvetorySlotPopup.PopupContext context)
		{
			ConnectionManager.Instance.LogEvent("Menu", "BuyInvSlotsPopupShow", string.Empty, PlayerInfo.Inventory.AvailableSlotsCount);
			base.Show(context);
		}

		/// <summary>
		/// The base refresh sets the cost first; the message is then formatted with
		/// StatsDB.BuyInventorySlotsCount.
		/// </summary>
		protected override void RefreshInfo()
		{
			base.RefreshInfo();
			Text.text = string.Format(Localization.LocalizedString("UI_BUY_INVENTORY_SLOTS_POPUP_MESSAGE"), StatsDB.BuyInventorySlotsCount);
		}

		protected override CurrencyType CostCurrency { get { return CurrencyType.Crystals; } }
		protected override int CostValue { get { return StatsDB.BuyInventorySlotsCost; } }

		protected override void OnBuy()
		{
			ConnectionManager.Instance.LogEvent("Menu", "BuyInvSlotsPopupBuy", string.Empty, PlayerInfo.Inventory.AvailableSlotsCount);
			ConnectionManager.Instance.BuyInventorySlots(new ConnectionHandlerContext(BuyInventorySlotsCallback));
		}

		protected override void OnBuyNoMoney()
		{
			ConnectionManager.Instance.LogEvent("Menu", "BuyInvSlotsPopupNoMoney", string.Empty, PlayerInfo.Inventory.AvailableSlotsCount);
			// A yes opens the crystal shop; the base class has already closed this popup.
			PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_BUY_INVENTORY_SLOTS_POPUP_HEADER"), Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"), (result) =>
			{
				if (!result)
					return;

				NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals, false);
			}));
		}

		protected override void OnCancel()
		{
			ConnectionManager.Instance.LogEvent("Menu", "BuyInvSlotsPopupCancel", string.Empty, PlayerInfo.Inventory.AvailableSlotsCount);
		}

		private void BuyInventorySlotsCallback(ConnectionHandlerContext context)
		{
			// Success needs no action here, since the popup was closed before the request was
			// sent.
			if (context.Success)
				return;

			ConnectionManager.Instance.LogEvent("Connection", "BuyInvSlotsPopupBuyFailed", string.Empty, (int)context.ErrorCode);
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_BUY_INVENTORY_SLOTS_POPUP_HEADER"), Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"), () => 
			{
				// A fresh empty context is enough because this popup's context carries no data.
				Show(new PopupContext());
			}));
		}
		
		public class PopupContext
		{
		}
	}
}
