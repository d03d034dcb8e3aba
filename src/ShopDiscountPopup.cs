/*
 * Shows a popup for one timed shop discount and picks which discounts to offer. The static lookups
 * scan the player's active discounts and keep the highest-weight unexpired one, either for a given
 * shop item or among those not yet shown. ShowDiscount resolves the discount and its shop item,
 * fills the labels, prices, icon, timer and reward list, and activates the object. While it is
 * active, Update refreshes the countdown every frame. Purchase results and product refreshes from
 * PurchaseManager arrive as events. Closing runs a one-shot handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopDiscountPopup : MonoBehaviour
{
	public  UILabel      DiscountNameLabel;
	public  UILabel      DiscountDescriptionLabel;
	public  UILabel      ShopItemDescriptionLabel;
	public  Transform    DiscountIconPivot;
	public  UIScrollView RewardsScrollView;
	public  GameObject   RewardItemInfoPrefab;
	public  float        RewardItemsOffset = 20;
	public  UILabel      NewPriceLabel;
	public  UILabel      DiscountValueLabel;
	public  UILabel      OldPriceLabel;
	public  UILabel      SpecialPriceLabel;
	public  UILabel      TimeLeftLabel;
	/// <summary>
	/// Fallback prefab path under Resources, used when the discount's own icon fails to load.
	/// </summary>
	private const string DefaultDiscountIconPath = "Shop/DefaultIcon";


	/// <summary>
	/// Both are set by ShowDiscount and cleared by Hide. Event handlers use null here to tell that
	/// no discount is loaded.
	/// </summary>
	private ItemsDB.ShopItemInfo     ShopItem;
	private ItemsDB.ShopDiscountInfo DiscountInfo;
	/// <summary>
	/// One-shot callback: Hide clears it before invoking it.
	/// </summary>
	private Action                   OnCloseHandler;

	/// <summary>
	/// Static, so every popup instance shares it for as long as the class stays loaded.
	/// ShowDiscount adds each id it is given, even one that then fails to resolve, and
	/// GetActiveDiscountToShow skips those ids.
	/// </summary>
	private static HashSet<string> ShownDiscounts = new HashSet<string>();
	public  bool                   WasOpenedFromShop { get; private set; }

	/// <summary>
	/// The highest Weight wins, and a tie keeps the first one found because the test is a strict
	/// less-than. The activeDiscount == null check lets the first match win even when its weight is
	/// not above the starting 0. With no match it returns null and expireTime stays at the current
	/// time.
	/// </summary>
	public static ItemsDB.ShopDiscountInfo GetActiveDiscountForItem( string shopItemId, out DateTime expireTime )
	{ 
		int                     maxWeight       = 0;
		ItemsDB.ShopDiscountInfo activeDiscount = null;
		expireTime = DateTime.Now;
		foreach( KeyValuePair<string, DateTime> discountPair in PlayerInfo.Instance.ActiveDiscounts )
		{
			ItemsDB.ShopDiscountInfo discountInfo = ItemsDB.GetShopDiscountInfo( discountPair.Key );
			// An active discount id unknown to ItemsDB is skipped, as in GetActiveDiscountToShow.
			if( discountInfo != null && discountInfo.ShopItemId == shopItemId && discountPair.Value > DateTime.Now )
			{
				if( activeDiscount == null || maxWeight < discountInfo.Weight )
				{
					activeDiscount = discountInfo;
					maxWeight = discountInfo.Weight;
					expireTime = discountPair.Value;
				}
			}
		}
		return activeDiscount;
	}

	/// <summary>
	/// Returns the id, not the info, of the heaviest unexpired discount that ItemsDB knows and that
	/// has not been shown yet. It returns null when PlayerInfo.Instance is null or nothing
	/// qualifies.
	/// </summary>
	public static string GetActiveDiscountToShow()
	{
		string activeDiscount = null;
		if( PlayerInfo.Instance != null )
		{
			int maxWeight = 0;
			foreach( KeyValuePair<string, DateTime> discountPair in PlayerInfo.Instance.ActiveDiscounts )
			{
				if( discountPair.Value > DateTime.Now )
				{
					ItemsDB.ShopDiscountInfo discountInfo = ItemsDB.GetShopDiscountInfo( discountPair.Key );
					if( discountInfo != null && !ShownDiscounts.Contains( discountPair.Key ) )
					{
						if( activeDiscount == null || maxWeight < discountInfo.Weight )
						{
							activeDiscount = discountPair.Key;
							maxWeight = discountInfo.Weight;
						}
					}
				}
			}
		}
		return activeDiscount;
	}

	protected void Awake()
	{
		// Subscribed for the whole lifetime of the object, including while inactive. That is why
		// the handlers check ShopItem and DiscountInfo first.
		PurchaseManager.Instance.OnPurchaseResult += OnPurchaseResult;
		PurchaseManager.Instance.OnProductsUpdated += OnProductsUpdated;
	}

	protected void OnDestroy()
	{
		// The Unity object truth test skips unsubscribing when the manager is already gone, for
		// example during scene teardown.
		if( PurchaseManager.Instance )
		{
			PurchaseManager.Instance.OnPurchaseResult -= OnPurchaseResult;
			PurchaseManager.Instance.OnProductsUpdated -= OnProductsUpdated;
		}
	}

	protected void Update()
	{
		UpdateTimeLeftLabel();
	}

	/// <summary>
	/// A discount missing from ActiveDiscounts is treated as already expired. Hours come from
	/// TotalHours floored, so they are not capped at 24: 1 day, 2 h, 5 min, 9 s shows "26 : 05 :
	/// 09".
	/// </summary>
	private void UpdateTimeLeftLabel()
	{
		DateTime expireTime = PlayerInfo.Instance.ActiveDiscounts.ContainsKey( DiscountInfo.DiscountId ) ? PlayerInfo.Instance.ActiveDiscounts[ DiscountInfo.DiscountId ] : DateTime.Now;
		if( expireTime > DateTime.Now )
		{
			TimeSpan timeLeft = expireTime - DateTime.Now;
			TimeLeftLabel.text = string.Format( "{0} : {1:D2} : {2:D2}", Mathf.FloorToInt( ( float )timeLeft.TotalHours ), timeLeft.Minutes, timeLeft.Seconds ); 
		}
		else
		{
			TimeLeftLabel.text = CymeVik.Localization.LocalizedString( "UI_SHOP_DISCOUNT_TIME_OVER" );
		}
	}

	public void Hide()
	{
		// Deactivating first stops Update, which reads DiscountInfo, before the fields are
		// cleared.
		gameObject.SetActive( false );

		ShopItem = null;
		DiscountInfo = null;

		// The field is cleared before the call. If the handler reopens the popup through
		// ShowDiscount, the new handler it sets is kept, and the old one can never run twice.
		Action onCloseHandler = OnCloseHandler;
		if( onCloseHandler != null )
		{
			OnCloseHandler = null;
			onCloseHandler();
		}
	}

	public void ShowDiscount( string discountId, Action onCloseHandler, bool fromShop )
	{
		// The handler is stored before the lookups, so the failure paths still run it through
		// Hide.
		OnCloseHandler = onCloseHandler;
		WasOpenedFromShop = fromShop;
		ShownDiscounts.Add( discountId );

		DiscountInfo = ItemsDB.GetShopDiscountInfo( discountId );
		if( DiscountInfo == null )
		{
			Debug.LogError( "Discount not found: '" + discountId + "'!" );
			Hide();
			return;
		}

		ShopItem = ItemsDB.GetShopItem( DiscountInfo.ShopItemId );
		if( ShopItem == null )
		{
			Debug.LogError( "ShopItem not found: '" + DiscountInfo.ShopItemId + "'!" );
			Hide();
			return;
		}
		// The last argument is 0 when opened from the shop and 1 otherwise. The same convention is
		// used by the buy and close events.
		Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopItemDiscountShow", discountId, WasOpenedFromShop ? 0 : 1 );
		gameObject.SetActive( true );
		// Initialize runs after SetActive, once both DiscountInfo and ShopItem are known to be
		// non-null.
		Initialize();
	}

	private void Initialize()
	{
		// The discount's name and description come from its own id. The extra description comes
		// from the underlying shop item.
		DiscountNameLabel.text = CymeVik.Localization.LocalizedShopItemName( DiscountInfo.DiscountId );
		DiscountDescriptionLabel.text = CymeVik.Localization.LocalizedShopItemDescription( DiscountInfo.DiscountId );
		ShopItemDescriptionLabel.text = CymeVik.Localization.LocalizedShopItemDescription( ShopItem.ShopItemId );

		UpdateDiscountPricesAndValue();

		LoadDiscountIcon();

		UpdateTimeLeftLabel();
		RewardsScrollView.ResetPosition();
		// Destroy is deferred to the end of the frame, so the old rows still exist while the new
		// ones are added.
		foreach( Transform child in RewardsScrollView.transform )
		{
			if( child && child.gameObject )
				Destroy( child.gameObject );
		}
		// Rows stack downward. With 100-unit rows and the default offset of 20, they land at y =
		// 0, -120, -240.
		float curY = 0;
		foreach( ItemsDB.RewardItemInfo rewardItemInfo in ShopItem.Rewards )
		{
			GameObject       sampleItemObject = Instantiate( RewardItemInfoPrefab ) as GameObject;
			// Reparenting through transform.parent keeps the world transform, which alters
			// localScale. The prefab's own scale is saved and restored.
			Vector3          origScale        = sampleItemObject.transform.localScale;
			sampleItemObject.transform.parent = RewardsScrollView.transform;
			sampleItemObject.transform.localPosition = new Vector3( 0, curY, 0 );
			sampleItemObject.transform.localRotation = Quaternion.identity;
			sampleItemObject.transform.localScale = origScale;

			MainMenu.ItemsEnumerable.RewardInfoSlot item = sampleItemObject.GetComponent<MainMenu.ItemsEnumerable.RewardInfoSlot>();
			item.Init( new MainMenu.ItemsEnumerable.RewardInfoSlotAdapter( rewardItemInfo ), 0 );
			curY -= sampleItemObject.GetComponent<UIWidget>().height + RewardItemsOffset;
		}
		// Reset again so the scroll view measures the newly added rows.
		RewardsScrollView.ResetPosition();
	}

	private void UpdateDiscountPricesAndValue()
	{
		PurchaseManager.ProductInfo itemPrice = PurchaseManager.Instance.GetProductInfo( ShopItem.GetSku() );
		PurchaseManager.ProductInfo discountPrice = PurchaseManager.Instance.GetProductInfo( DiscountInfo.GetSku() );
		// The discounted price text is always shown. The branch only decides between the
		// struck-through comparison and the plain special-price label.
		NewPriceLabel.text = discountPrice.Price;
		// A comparison appears only when the discount price is positive and below the full price.
		// Otherwise, including a zero or missing price, only the special-price label shows.
		if( discountPrice.PriceNum > 0 && discountPrice.PriceNum < itemPrice.PriceNum )
		{
			OldPriceLabel.gameObject.SetActive( true );
			DiscountValueLabel.gameObject.SetActive( true );
			SpecialPriceLabel.gameObject.SetActive( false );

			// [s]…[-] is UILabel markup for strikethrough.
			OldPriceLabel.text = string.Format( "[s]{0}[-]", itemPrice.Price );
			// The shown percentage is one minus the price ratio, times 100, rounded to a whole
			// number.
			float discountPercent = Mathf.RoundToInt( (1 - discountPrice.PriceNum / itemPrice.PriceNum) * 100 );
			DiscountValueLabel.text = string.Format( CymeVik.Localization.LocalizedString( "UI_SHOP_DISCOUNT_DISCOUNT_VALUE_MASK" ), discountPercent );
		}
		else
		{
			OldPriceLabel.gameObject.SetActive( false );
			DiscountValueLabel.gameObject.SetActive( false );
			SpecialPriceLabel.gameObject.SetActive( true );
		}
	}

	private void LoadDiscountIcon()
	{
		// Old icons are cleared before loading. If both loads fail, the pivot is left empty.
		foreach( Transform child in DiscountIconPivot )
		{
			if( child && child.gameObject )
				Destroy( child.gameObject );
		}
		
		GameObject icon = Resources.Load<GameObject>( DiscountInfo.ShopIcon );
		if( !icon )
		{
			Debug.LogError( "Can't load icon '" + DiscountInfo.ShopIcon + "' for discount '" + DiscountInfo.DiscountId + "'! Default icon would new used instead." );
			icon = Resources.Load<GameObject>( DefaultDiscountIconPath );
			if( !icon )
			{
				Debug.LogError( "Can't load default icon '" + "Shop/DefaultIcon" + "'!" );
				return;
			}
		}

		GameObject iconObject = Instantiate( icon ) as GameObject;
		Vector3    origScale  = iconObject.transform.localScale;
		iconObject.transform.parent = DiscountIconPivot;
		iconObject.transform.localPosition = Vector3.zero;
		iconObject.transform.localRotation = Quaternion.identity;
		iconObject.transform.localScale = origScale;
	}

	public void OnBuyItemButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopItemDiscountBuy", DiscountInfo.DiscountId, WasOpenedFromShop ? 0 : 1 );
		PurchaseManager.Instance.BuyItemDiscounted( DiscountInfo.DiscountId );
	}

	public void OnCloseButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopItemDiscountClose", DiscountInfo.DiscountId, WasOpenedFromShop ? 0 : 1 );
		Hide();
	}

	/// <summary>
	/// Matches on the shop item id, not the discount id. Only success closes the popup. Other
	/// results are only logged.
	/// </summary>
	private void OnPurchaseResult( string purchasedShopItemId, PurchaseManager.PurchaseResult result )
	{
		if( ShopItem != null && ShopItem.ShopItemId == purchasedShopItemId )
		{
			Debug.Log( "Purchasing item '" + purchasedShopItemId + "' result: " + result );
			if( result == PurchaseManager.PurchaseResult.Success )
			{
				var itemInfo = PurchaseManager.Instance.GetProductInfo( ShopItem.GetSku() );
				
				Connection.ConnectionManager.Instance.LogEvent( "Menu", "PurchaseCompleted", ShopItem.ShopItemId + ";" + itemInfo.Price, 0 );
				
				PopupWindowManager.Instance.InfoPopup.Show( new InfoPopUp.InfoPopUpContext( CymeVik.Localization.LocalizedString( "UI_SHOP_BUY_SUCCESS_POPUP_HEADER" ),
				                                                                            CymeVik.Localization.LocalizedString( "UI_SHOP_BUY_SUCCESS_POPUP_MESSAGE" ), null ) );
				Hide();
			}
		}
	}

	/// <summary>
	/// Product prices may have changed, so the whole view is rebuilt, but only while a discount is
	/// loaded.
	/// </summary>
	private void OnProductsUpdated()
	{
		if( ShopItem != null && DiscountInfo != null )
		{
			Initialize();
		}
	}

}
