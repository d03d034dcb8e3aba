/*
 * Shows one shop item as a card in the shop list, with its name, description, cost, level lock,
 * "hot" flag, icon and a live discount countdown. SetItem fills everything once. After that,
 * Update re-queries ShopDiscountPopup.GetActiveDiscountForItem every frame, so the cost label
 * switches between the discounted and normal price as discounts start or expire. Button clicks are
 * passed out as the item id through the two Action fields that the owning panel assigns.
 */
using System;
using UnityEngine;

public class ShopItemCard : MonoBehaviour
{
	public  UILabel               NameLabel;
	public  UILabel               DescriptionLabel;
	public  MainMenu.Inventory.CostLabel   BuyButtonLabel;
	public  GameObject            BuyButtonNormalBack;
	public  GameObject            BuyButtonLockedBack;
	public  UILabel               MinLevelLabel;
	public  GameObject            DefaultIcon;
	public  Transform             IconAnchor;
	public  Action<string>        OnBuyButtonClickAction;
	public  Action<string>        OnShopItemSelectedAction;
	public  GameObject            DiscountIndicator;
	public  UILabel               DiscountTimeLeftLabel;
	public  GameObject            HotIndicator;

	private ItemsDB.ShopItemInfo     ItemInfo      = null;
	private ItemsDB.ShopDiscountInfo DiscountInfo  = null;

	public void SetItem( ItemsDB.ShopItemInfo itemInfo )
	{
		ItemInfo = itemInfo;
		NameLabel.text = CymeVik.Localization.LocalizedShopItemName( ItemInfo.ShopItemId );
		DescriptionLabel.text = CymeVik.Localization.LocalizedShopItemDescription( ItemInfo.ShopItemId );
		BuyButtonLabel.UpdateCost( ItemInfo );

		// Locked when there is no active hero, or when level + 1 is below MinLevel. Level 4 with
		// MinLevel 6 is locked (5 < 6), and with MinLevel 5 it is not.
		bool tooLow = !PlayerInfo.HasActiveHero || PlayerInfo.ActiveHero.Level + 1 < itemInfo.MinLevel;
		BuyButtonNormalBack.SetActive( !tooLow );
		BuyButtonLockedBack.SetActive( tooLow );
		MinLevelLabel.gameObject.SetActive( tooLow );
		// The text is filled even while the label is hidden.
		MinLevelLabel.text = string.Format( CymeVik.Localization.LocalizedString( "UI_SHOP_MIN_HERO_LEVEL" ), itemInfo.MinLevel );
		HotIndicator.SetActive( ItemInfo.IsHot );

		UpdateDiscountInfo();

		LoadIcon( ItemInfo.Icon );
	}

	protected void Update()
	{
		UpdateDiscountInfo();
	}

	/// <summary>
	/// Does nothing until SetItem has given an item. Because the lookup returns only unexpired
	/// discounts, timeLeft is positive when shown, and it uses the same H : MM : SS format as the
	/// discount popup.
	/// </summary>
	private void UpdateDiscountInfo()
	{
		if( ItemInfo != null )
		{
			DateTime expireTime;
			DiscountInfo = ShopDiscountPopup.GetActiveDiscountForItem( ItemInfo.ShopItemId, out expireTime );

			if( DiscountInfo != null )
			{
				TimeSpan timeLeft = expireTime - DateTime.Now;
				DiscountIndicator.SetActive( true );
				DiscountTimeLeftLabel.text = string.Format( "{0} : {1:D2} : {2:D2}", Mathf.FloorToInt( ( float )timeLeft.TotalHours ), timeLeft.Minutes, timeLeft.Seconds ); 
				BuyButtonLabel.UpdateCost( DiscountInfo );
			}
			else
			{
				DiscountIndicator.SetActive( false );
				BuyButtonLabel.UpdateCost( ItemInfo );
			}
		}
	}

	/// <summary>
	/// Falls back to the DefaultIcon object when the Resources path does not load. It then
	/// instantiates a copy under IconAnchor, restoring the prefab's scale after reparenting.
	/// </summary>
	private void LoadIcon( string iconPath )
	{
		var icon = Resources.Load<GameObject>( iconPath );
		if( icon == null )
		{
			icon = DefaultIcon;
		}
		foreach( Transform branch in IconAnchor )
		{
			if( branch )
				Destroy( branch.gameObject );
		}
		GameObject iconObject = Instantiate( icon ) as GameObject;
		Vector3 origScale = iconObject.transform.localScale;
		iconObject.transform.parent = IconAnchor;
		iconObject.transform.localPosition = new Vector3( 0, 0, 0 );
		iconObject.transform.localRotation = Quaternion.identity;
		iconObject.transform.localScale = origScale;
	}

	/// <summary>
	/// Passes the card's shop item id to the panel. Without a handler it only logs.
	/// </summary>
	public void OnBuyButtonClick()
	{
		if( OnBuyButtonClickAction == null )
		{
			Debug.LogError( "OnBuyButtonClickAction action not set!" );
			return;
		}
		OnBuyButtonClickAction( ItemInfo.ShopItemId );
	}

	public void OnItemSelected()
	{
		if( OnShopItemSelectedAction == null )
		{
			Debug.LogError( "OnBuyButtonClickAction action not set!" );
			return;
		}
		OnShopItemSelectedAction( ItemInfo.ShopItemId );
	}
}
