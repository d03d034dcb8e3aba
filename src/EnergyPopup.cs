/*
 * Offers energy two ways: watching a rewarded video or buying a shop item with crystals. Show logs
 * an analytics event and fills the popup, enabling the buy button only for a crystal-priced local
 * item. A buy click rechecks that item and the player's crystals, then either sends a server
 * purchase or asks whether to open the crystal shop. The server and video callbacks close the
 * popup and show a result popup, and the loader shown by the free button is hidden by the video
 * callback.
 */
using CymeVik;
using UnityEngine;
using Connection;

public class EnergyPopup : ModalWindow<EnergyPopup.PopupContext>
{
	public UIButton FreeEnergyButton;
	public UIButton BuyEnergyButton;

	public UILabel FreeEnergyAmountLabel;
	public UILabel BuyEnergyCostLabel;

	protected override void Awake()
	{
		base.Awake();
	}

	public override void Show(PopupContext context)
	{
		ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergy", string.Empty, 0);
		base.Show(context);
		FillPopup();
	}

	private void FillPopup()
	{
		// The free button is always enabled; whether a video exists is only learned in the video
		// callback.
		FreeEnergyButton.isEnabled = true;
		FreeEnergyAmountLabel.text = StatsDB.TapjoyEnergyAmount.ToString();

		var energyToken = ItemsDB.GetShopItem(StatsDB.EnergyTokenFullShopItem);
		// Buy is offered only for a local-shop item priced in crystals alone: GoldCost 0 and
		// CrystalsCost 10 shows 10. Anything else blanks the cost and disables the button.
		if (energyToken != null && energyToken.GoldCost == 0 && energyToken.IsLocalShop() && energyToken.CrystalsCost > 0)
		{
			BuyEnergyCostLabel.text = energyToken.CrystalsCost.ToString();
			BuyEnergyButton.isEnabled = true;
		}
		else
		{
			BuyEnergyCostLabel.text = string.Empty;
			BuyEnergyButton.isEnabled = false;
		}
	}

	private void BuyEnergy()
	{
		var energyToken = ItemsDB.GetShopItem(StatsDB.EnergyTokenFullShopItem);
		// A misconfigured item closes the popup and shows an error instead of sending a purchase.
		if (energyToken == null || !energyToken.IsLocalShop() || energyToken.GoldCost > 0)
		{
			Close();
			Debug.LogError("Missed shop item '" + StatsDB.EnergyTokenFullShopItem + "' or it has invalid cost: must be set only 'CrystalsCost' value (check Shop/ShopItems.csv file is SettingsDB)!");
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), Localization.LocalizedString("UI_ERROR_POPUP_CANT_BUY_ENERGY"), null));
			return;
		}

		if (PlayerInfo.Instance.Crystals < energyToken.CrystalsCost)
		{
			ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergyBuyNoGold", string.Empty, 0);
			// The energy popup stays open behind this question. Only a yes closes it before
			// opening the crystal shop, through the navigation panel when one exists and otherwise
			// through the popup manager.
			PopupWindowManager.Instance.ConfirmationPopup.Show(new ConfirmationPopUp.ConfirmationPopUpContext(Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"), (result) =>
			{
				if (result)
				{
					ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergyBuyNoGoldYes", string.Empty, 0);
					Close();
					if (NavigationPanel.Instance)
						NavigationPanel.Instance.ShowShopInCategory(ItemsDB.ShopCategory.Crystals, true);
					else
						PopupWindowManager.Instance.ShowShop(ItemsDB.ShopCategory.Crystals, true);
				}
				else
				{
					ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergyBuyNoGoldNo", string.Empty, 0);
				}
			}));
			return;
		}

		ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergyBuy", string.Empty, 0);
		ConnectionManager.Instance.BuyItem(new BuyItemContext(StatsDB.EnergyTokenFullShopItem, OnBuyEnergyDone));
	}

	private void OnBuyEnergyDone(ConnectionHandlerContext ctx)
	{
		// Both outcomes close the popup; only a failure adds an error message.
		if (!ctx.Success)
		{
			Close();
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), Localization.LocalizedString("UI_CONNECTION_SERVER_OPERATION_FAILED_MESSAGE"), null));
		}
		else
		{
			Close();
		}
	}

	/// <summary>
	/// The last log argument is 1 only for a finished video. Finished, Failed and Unavailable each
	/// close the popup with a matching message, and any other result leaves it open. The loader
	/// from OnButtonFreeClick is hidden in every case.
	/// </summary>
	private void OnUnityAdsFreeEnergyDone(Advertisements.Result result)
	{
		ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergyVideoDone", string.Empty, result == Advertisements.Result.Finished ? 1 : 0);
		if (result == Advertisements.Result.Finished)
		{
			Close();
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_GET_FREE_ENERGY_RECEIVED_CAPTION"), string.Format(Localization.LocalizedString("UI_GET_FREE_ENERGY_RECEIVED_MESSAGE"), StatsDB.TapjoyEnergyAmount), null));
		}
		else if (result == Advertisements.Result.Failed)
		{
			Close();
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), Localization.LocalizedString("UI_CONNECTION_GET_VIDEO_ADS_ERROR_MESSAGE"), null));
		}
		else if (result == Advertisements.Result.Unavailable)
		{
			Close();
			PopupWindowManager.Instance.InfoPopup.Show(new InfoPopUp.InfoPopUpContext(Localization.LocalizedString("UI_ERROR_POPUP_HEADER"), Localization.LocalizedString("UI_CONNECTION_NO_VIDEO_ADS_AVAILABLE_MESSAGE"), null));
		}
		ConnectionManager.Instance.HideLoader();
	}

	public void OnButtonFreeClick()
	{
		ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergyGetFree", string.Empty, 0);
		ConnectionManager.Instance.ShowLoader();
		Advertisements.ShowVideo(OnUnityAdsFreeEnergyDone, Advertisements.RewardType.Energy);
	}

	public void OnButtonBuyClick()
	{
		BuyEnergy();
	}

	public void OnButtonCloseClick()
	{
		ConnectionManager.Instance.LogEvent("Mission", "MMNeedsMoreEnergyCancel", string.Empty, 0);
		Close();
	}

	public class PopupContext
	{
	}
}
