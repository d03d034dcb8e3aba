/*
 * Runs the shop screen: category tabs, a horizontally scrolled row of item cards, a detail popup
 * for the selected item, and the buy flow. ShowCategory opens the panel and may restrict which
 * tabs work. SetCategory rebuilds the cards and hides the detail popup. A buy from a card or from
 * the detail popup goes through a level check, then either a store purchase via PurchaseManager or
 * a server purchase via ConnectionManager. Store results arrive through OnPurchaseResult and
 * server results through OnBuyItemFinished. Both refresh the list and, for a tracked store
 * purchase, log and announce success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopPanel : MonoBehaviour
{
	public GameObject             ItemsContainer;
	public GameObject             ShopItemPrefab;
	public float                  ItemsOffsetX;
	public UIScrollBar            ScrollBar;
	public UIScrollView           ScrollView;
	public ShopSelectedItemPopup  SelectedItemInfo;
	public ShopCategoryButton[]   CategoriesTabs;

	private Action                                  OnShopClosedCallback;
	private ItemsDB.ShopCategory                    SelectedCategory;
	/// <summary>
	/// Bit mask indexed by the category's integer value. -1 sets every bit, so every category is
	/// allowed.
	/// </summary>
	private int                                     AllowedCategories = -1;
    private Dictionary<ItemsDB.ShopCategory, UIToggle> AllCategories;
    /// <summary>
    /// Set only by PurchaseItemInStore. OnPurchaseResult shows its success handling only for this
    /// id.
    /// </summary>
    private string                                  purchasingItemId;

	public void ShowCategory(ItemsDB.ShopCategory category, bool lockedInCategory, Action onShopClosed)
	{
		Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopShowCategory", category.ToString(), 0 );
		OnShopClosedCallback = onShopClosed;
		gameObject.SetActive( true );
		SetLockedInCategory( lockedInCategory, category );
		SetCategory(category);
	}

	private void SetLockedInCategory(bool locked, ItemsDB.ShopCategory category)
	{
		// When locked, the chosen category's bit plus bit 2 (value 4) stay allowed. For category
		// value 3 the mask is 4 | 8 = 12, so categories 2 and 3 remain usable.
		AllowedCategories = locked ? (4 | (1 << (int)category)) : -1;
	}

	private bool IsCategoryUnlocked(ItemsDB.ShopCategory category)
	{
		return (AllowedCategories & (1 << ( int )category)) != 0;
	}

	private void SetCategory(ItemsDB.ShopCategory category)
	{
		SelectedCategory = category;
		foreach( var cat in CategoriesTabs )
		{
			if( cat.ShopCategory == category )
			{
				cat.GetComponent<UIToggle>().value = true;
			}
			else
			{
				cat.GetComponent<UIToggle>().value = false;
			}
			// Locked tabs are disabled, and OnCategorySelected also ignores them.
			cat.GetComponent<UIButton>().isEnabled = IsCategoryUnlocked(cat.ShopCategory);
		}
		UpdateItems();
		SelectedItemInfo.SetItem( null );
	}

	protected void Awake()
	{
		AllowedCategories = -1;
		AllCategories = new Dictionary<ItemsDB.ShopCategory, UIToggle>();
		var allShopCategories = GetComponentsInChildren<ShopCategoryButton>( true );
		foreach( var shopCategory in allShopCategories )
		{
			var button = shopCategory.GetComponent<UIToggle>();
			// Dictionary.Add throws when two child buttons share a category.
			if( button )
				AllCategories.Add( shopCategory.ShopCategory, button );
		}
		// Buys from the detail popup skip the "ShopBuyItem" event that card buys log.
		SelectedItemInfo.OnBuyButtonClickHandler = OnBuyItem;
		PurchaseManager.Instance.OnPurchaseResult += OnPurchaseResult;
	}

	protected void OnDestroy()
	{
		if( PurchaseManager.Instance )
		{
			PurchaseManager.Instance.OnPurchaseResult -= OnPurchaseResult;
		}
	}

	private void Hide()
	{
		this.gameObject.SetActive( false );
		if( OnShopClosedCallback != null )
		{
			OnShopClosedCallback();
		}
	}

	private void UpdateItems()
	{
		ScrollView.ResetPosition();
		foreach( var child in ItemsContainer.transform )
		{
			Transform childTrans = child as Transform;
			if( childTrans && childTrans.gameObject )
				Destroy( childTrans.gameObject );
		}
		// Requires an active hero, since its HeroId selects the item list.
		var shopItems = ItemsDB.GetShopItems(SelectedCategory, PlayerInfo.ActiveHero.HeroId);
		float curX = 0;
		foreach( ItemsDB.ShopItemInfo shopItem in shopItems )
		{
			// Items whose check id is already in the inventory are left out of the list.
			if( !string.IsNullOrEmpty( shopItem.CheckInventoryItemId ) && PlayerInfo.Inventory.HasItemWithId( shopItem.CheckInventoryItemId ) )
				continue;
			
			GameObject sampleItemObject = Instantiate( ShopItemPrefab ) as GameObject;
			var origScale = sampleItemObject.transform.localScale;
			sampleItemObject.transform.parent = ItemsContainer.transform;
			// Scale is restored after reparenting, for the same reason as in the other lists.
			sampleItemObject.transform.localScale = origScale;
			sampleItemObject.transform.localPosition = new Vector3( curX, 0, 0 );
			sampleItemObject.transform.localRotation = Quaternion.identity;
			
			var item = sampleItemObject.GetComponent<ShopItemCard>();
			item.SetItem( shopItem );
			item.OnBuyButtonClickAction = OnBuyItemFromCard;
			item.OnShopItemSelectedAction = OnItemSelected;
			
			// Binds each card's drag to the shared scroll view, so dragging a card scrolls the
			// row.
			sampleItemObject.GetComponent<UIDragScrollView>().scrollView = ScrollView;
			
			// Cards go left to right. With 200-wide cards and an offset of 10, they sit at x = 0,
			// 210, 420.
			curX += sampleItemObject.GetComponent<UIWidget>().width + ItemsOffsetX;
		}
		ScrollView.ResetPosition();
	}

	/// <summary>
	/// A null or empty id hides the detail popup. An item with an active discount opens the
	/// discount popup in place of the detail view.
	/// </summary>
	private void OnItemSelected(string shopItemId)
	{
		if (string.IsNullOrEmpty(shopItemId))
		{
			SelectedItemInfo.SetItem( null );
		}
		else
		{
			DateTime expireTime;
			ItemsDB.ShopDiscountInfo discountInfo = ShopDiscountPopup.GetActiveDiscountForItem( shopItemId, out expireTime );

			if( discountInfo == null )
			{
				SelectedItemInfo.SetItem( ItemsDB.GetShopItem( shopItemId ) );
			}
			else
			{
				SelectedItemInfo.SetItem( null );
				PopupWindowManager.Instance.ShowShopDiscount( discountInfo.DiscountId, null, true );
			}
		}
	}

	public void OnBuyItemFromCard(string shopItemId)
	{
		Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopBuyItem", shopItemId, 0 );
		OnBuyItem( shopItemId );
	}

	private void OnBuyItem(string shopItemId)
	{
		var shopItemInfo = ItemsDB.GetShopItem(shopItemId);
		// Same lock rule as the card: level + 1 below MinLevel. A locked item can still be bought
		// after the player confirms.
		bool tooLow = !PlayerInfo.HasActiveHero || PlayerInfo.ActiveHero.Level + 1 < shopItemInfo.MinLevel;
		if(tooLow)
		{
			PopupWindowManager.Instance.ConfirmationPopup.Show(
				new ConfirmationPopUp.ConfirmationPopUpContext(
					string.Format( CymeVik.Localization.LocalizedString("UI_SHOP_BUY_ITEM_CONFIRMATION_LOCKED_BY_LEVEL_HEADER"), shopItemInfo.MinLevel ),
					string.Format( CymeVik.Localization.LocalizedString("UI_SHOP_BUY_ITEM_CONFIRMATION_LOCKED_BY_LEVEL_MESSAGE"), shopItemInfo.MinLevel ),
					(bool confirmed) =>
					{
						if(confirmed)
						{
							DoBuyShopItem(shopItemInfo);
						}
					}
				)
			);
			return;
		}
		DoBuyShopItem(shopItemInfo);
	}

	private void DoBuyShopItem(ItemsDB.ShopItemInfo shopItemInfo)
	{
		// Non-local items go through the platform store. Local items are paid in gold or crystals
		// through the server.
		if (!shopItemInfo.IsLocalShop())
		{
			PurchaseItemInStore( shopItemInfo );
		}
		else
		{
			// A zero cost skips the check. When short on gold, the player is offered the Gold tab
			// unless the item is itself in the Gold category. The purchase is abandoned either
			// way.
			if( shopItemInfo.GoldCost > 0 && shopItemInfo.GoldCost > PlayerInfo.Instance.Gold )
			{
				if( shopItemInfo.Category != ItemsDB.ShopCategory.Gold )
				{
					PopupWindowManager.Instance.ConfirmationPopup.Show( 
						new ConfirmationPopUp.ConfirmationPopUpContext( 
							CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), 
							CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_GOLD_MESSAGE"), 
							(bool result) => 
							{
								if(result)
								{
									SetCategory( ItemsDB.ShopCategory.Gold );
								}
							}
						) 
					);
				}
				return;
			}
			// Checked only after gold passes. It works the same way for crystals.
			if( shopItemInfo.CrystalsCost > 0 && shopItemInfo.CrystalsCost > PlayerInfo.Instance.Crystals )
			{
				if( shopItemInfo.Category != ItemsDB.ShopCategory.Crystals )
				{
					PopupWindowManager.Instance.ConfirmationPopup.Show( 
						new ConfirmationPopUp.ConfirmationPopUpContext( 
							CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CURRENCY_POPUP_HEADER"), 
							CymeVik.Localization.LocalizedString("UI_NOT_ENOUGH_CRYSTALS_MESSAGE"), 
							(bool result) => 
							{
								if(result)
								{
									SetCategory( ItemsDB.ShopCategory.Crystals ); 
								}
							}
						) 
					);
				}
				return;
			}
			Connection.ConnectionManager.Instance.BuyItem( new Connection.BuyItemContext( shopItemInfo.ShopItemId, OnBuyItemFinished ) );
		}
	}

	private void OnBuyItemFinished( Connection.ConnectionHandlerContext context )
	{
		// Inside this branch context.Success is true, so the mapped result is Success.
		if( context.Success )
		{
			var boughtItemCtx = context as Connection.BuyItemContext;
			OnPurchaseResult( boughtItemCtx.ShopItemId, boughtItemCtx.Success ? PurchaseManager.PurchaseResult.Success : PurchaseManager.PurchaseResult.Failed );
		}
		// The selection is cleared whether or not the purchase succeeded.
		OnItemSelected( null );
	}

	public void OnBackButtonClick()
	{
		Hide();
	}

	public void OnCategorySelected(UIToggle toggleButton)
	{
		// A toggle event also fires when a toggle turns off. Only the one turning on is handled.
		if(toggleButton.value)
		{
			var category = toggleButton.GetComponent<ShopCategoryButton>().ShopCategory;
			if(IsCategoryUnlocked(category))
			{
				Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopSelectCategory", category.ToString(), 0 );
				SetCategory(category);
			}
		}
	}

	private void PurchaseItemInStore( ItemsDB.ShopItemInfo shopItemInfo )
	{
		purchasingItemId = shopItemInfo.ShopItemId;
		DateTime expireTime;
		// When the item has an active discount, the discounted product is bought in its place.
		ItemsDB.ShopDiscountInfo activeDiscountInfo = ShopDiscountPopup.GetActiveDiscountForItem( purchasingItemId, out expireTime );
		if( activeDiscountInfo != null )
		{
			PurchaseManager.Instance.BuyItemDiscounted( activeDiscountInfo.DiscountId );
		}
		else
		{
			PurchaseManager.Instance.BuyItem( purchasingItemId );
		}
	}

	private void OnPurchaseResult( string shopItemId, PurchaseManager.PurchaseResult result )
	{
		if( !string.IsNullOrEmpty(shopItemId) )
		{
			// UpdateItems resets the scroll position, so the horizontal bar value is saved and
			// restored around it.
			var scrollPos = ScrollView.horizontalScrollBar.value;

			UpdateItems();

			ScrollView.horizontalScrollBar.value = scrollPos;
		}

		Debug.Log ("Purchasing item '" + shopItemId + "' result: " + result);
		// The success branch runs only for the id last passed to PurchaseItemInStore.
		if (purchasingItemId == shopItemId && result == PurchaseManager.PurchaseResult.Success)
		{
			var itemInfo = ItemsDB.GetShopItem( shopItemId );
			string purchaseDescription = shopItemId + ";";
			int currencyID;
			// The currency code is 0 for store purchases, 1 for crystals and 2 for gold. Crystals
			// take precedence when CrystalsCost is positive.
			if (!itemInfo.IsLocalShop ()) {
				PurchaseManager.ProductInfo itemPrice = PurchaseManager.Instance.GetProductInfo( itemInfo.GetSku() );
				purchaseDescription += itemPrice.Price;
				currencyID = 0;
			} else {
				if (itemInfo.CrystalsCost > 0) {
					currencyID = 1; // crystals
					purchaseDescription += itemInfo.CrystalsCost;
				} else {
					currencyID = 2; // gold
					purchaseDescription += itemInfo.GoldCost;
				}
			}

			int goldCount = 0;
			int crystalCount = 0;
			// Sums the counts of rewards with these two item ids. A positive total increments the
			// matching platform event by that count.
			foreach (var nextReward in itemInfo.Rewards) {
				if (nextReward.ItemId == "gold_1_1") {
					goldCount += nextReward.Count;
				}
				if (nextReward.ItemId == "cristall_1_1") {
					crystalCount += nextReward.Count;
				}
			}
			
			if (crystalCount > 0) {
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent("YOUR_CRYSTALS_EVENT_ID", (uint)crystalCount);
			}
			
			if (goldCount > 0) {
				GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent("YOUR_GOLD_EVENT_ID", (uint)goldCount);
			}
			
			Connection.ConnectionManager.Instance.LogEvent( "Menu", "PurchaseCompleted", purchaseDescription, currencyID );
			
			PopupWindowManager.Instance.InfoPopup.Show( new InfoPopUp.InfoPopUpContext( CymeVik.Localization.LocalizedString( "UI_SHOP_BUY_SUCCESS_POPUP_HEADER" ),
			                                                                            CymeVik.Localization.LocalizedString( "UI_SHOP_BUY_SUCCESS_POPUP_MESSAGE" ), null ) );
		}
	}
}
