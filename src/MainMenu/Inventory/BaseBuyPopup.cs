/*
 * Shared flow for purchase popups. Subclasses supply the currency, the price and, for real-money
 * items, a shop item id, plus handlers for buy, cancel and not enough funds. Show stores the
 * context and refreshes the cost label, and a buy click checks the player's resources, closes, and
 * calls the matching handler. Close clears the context.
 */
namespace MainMenu.Inventory
{
	using System;
	using UnityEngine;

	public abstract class BaseBuyPopup<T> : ModalWindow<T>
		where T : class
	{
		public enum CurrencyType
		{
			Gold,
			Crystals,
			Money,
		}

		public CostLabel CostLabel;
		public UIButton BuyButton;

		/// <summary>
		/// Read only for the Money currency to look up the shop item; null unless overridden.
		/// </summary>
		protected virtual string ShopItemId
		{ 
			get 
			{
				return null;
			}
		}

		protected T Context;

		protected abstract void OnBuy();
		protected abstract void OnCancel();
		protected abstract void OnBuyNoMoney();

		protected abstract CurrencyType CostCurrency { get; }
		protected abstract int CostValue { get; }

		protected override void Awake()
		{
			base.Awake();
			CheckProperty(CostLabel, "Cost");
			CheckProperty(BuyButton, "BuyButton");
		}

		public override void Show(T context)
		{
			base.Show(context);
			Context = context;
			RefreshInfo();
		}

		/// <summary>
		/// Context is null after Close, so handlers called after it, such as OnBuy, cannot read it,
		/// and RefreshInfo then does nothing.
		/// </summary>
		public override void Close()
		{
			base.Close();
			Context = null;
		}

		protected virtual void RefreshInfo()
		{
			if (Context == null)
				return;

			switch (CostCurrency)
			{
				case CurrencyType.Gold:
				case CurrencyType.Crystals:
					CostLabel.UpdateCost(CostValue, CostCurrency == CurrencyType.Crystals);
					break;
				case CurrencyType.Money:
					CostLabel.UpdateCost(ItemsDB.GetShopItem(ShopItemId));
					break;
				default:
					Debug.LogError("Wrong currency type: " + CostCurrency);
					return;
			}
		}

		protected string CostCurrencyString
		{
			get
			{
				string result;
				switch (CostCurrency)
				{
					case CurrencyType.Gold:
						result = "Gold";
						break;
					case CurrencyType.Crystals:
						result = "Crystals";
						break;
					case CurrencyType.Money:
						result = GetShopItemPrice();
						break;
					default:
						Debug.LogError("Wrong currency type: " + CostCurrency);
						result = string.Empty;
						break;
				}

				return result;
			}
		}
		/// <summary>
		/// Returns the store's price text only for an existing non-local shop item that the
		/// purchase manager has product info for; otherwise it returns an empty string.
		/// </summary>
		private string GetShopItemPrice()
		{
			var itemSettigs = ItemsDB.GetShopItem(ShopItemId);
			if (itemSettigs != null && !itemSettigs.IsLocalShop())
			{
				var info = PurchaseManager.Instance.GetProductInfo(itemSettigs.GetSku());
				if (info != null)
				{
					return info.Price;
				}
			}
			return string.Empty;
		}

		private bool CheckPlayerResources()
		{
			switch (CostCurrency)
			{
				case CurrencyType.Gold:
					return PlayerInfo.Instance.Gold >= CostValue;
				case CurrencyType.Crystals:
					return PlayerInfo.Instance.Crystals >= CostValue;
				case CurrencyType.Money:
					// For Money, a known store price counts as affordable.
					return !String.IsNullOrEmpty(GetShopItemPrice());
				default:
					Debug.LogError("Wrong currency type: " + CostCurrency);
					return false;
			}
		}

		public void OnBuyButtonClick()
		{
			if (!CheckPlayerResources())
			{
				// A Money item without a price leaves the popup open and calls no handler. For
				// gold or crystals the popup closes and the missing funds are reported.
				if (CostCurrency != CurrencyType.Money)
				{
					Close();
					OnBuyNoMoney();
				}

				return;
			}

			Close();
			OnBuy();
		}

		public void OnCancelButtonClick()
		{
			Close();
			OnCancel();
		}
	}
}
