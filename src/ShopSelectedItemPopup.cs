/*
 * Shows the detail view of one selected shop item: name, description, cost, level lock, "hot" flag
 * and a vertical list of its rewards. SetItem with an item logs, stores its id and fills the view.
 * With null it hides the view. The buy button passes the stored id to OnBuyButtonClickHandler,
 * which the owning panel assigns.
 */
using System;
using UnityEngine;

public class ShopSelectedItemPopup : MonoBehaviour
{
	public  UILabel             NameLabel;
	public  UILabel             DescriptionLabel;
	public  UIScrollView        RewardsScrollView;
	public  GameObject          RewardItemInfoPrefab;
	public  float               RewardItemsOffset = 20;
	public  MainMenu.Inventory.CostLabel BuyButtonLabel;
	public  GameObject          BuyButtonNormalBack;
	public  GameObject          BuyButtonLockedBack;
	public  UILabel             MinLevelLabel;
	public  GameObject          HotIndicator;

	/// <summary>
	/// Null while hidden. The buy and close handlers send whatever is stored.
	/// </summary>
	private string ShopItemId;

	/// <summary>
	/// Write-only from outside. ShopPanel.Awake assigns it.
	/// </summary>
	public Action<string> OnBuyButtonClickHandler
	{
		private get;
		set;
	}

	public void SetItem(ItemsDB.ShopItemInfo itemInfo)
	{
		var visible = itemInfo != null;
		gameObject.SetActive( visible );
		if( visible )
		{
			Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopItemInfoShow", itemInfo.ShopItemId, 0 );
			ShopItemId = itemInfo.ShopItemId;
			SetItemInternal( itemInfo );
		}
		else
		{
			ShopItemId = null;
		}
	}

	private void SetItemInternal(ItemsDB.ShopItemInfo itemInfo)
	{
		NameLabel.text = CymeVik.Localization.LocalizedShopItemName( itemInfo.ShopItemId );
		DescriptionLabel.text = CymeVik.Localization.LocalizedShopItemDescription( itemInfo.ShopItemId );
		BuyButtonLabel.UpdateCost( itemInfo );

		// Same lock rule as the card: level + 1 below MinLevel.
		bool tooLow = !PlayerInfo.HasActiveHero || PlayerInfo.ActiveHero.Level + 1 < itemInfo.MinLevel;
		BuyButtonNormalBack.SetActive( !tooLow );
		BuyButtonLockedBack.SetActive( tooLow );
		MinLevelLabel.gameObject.SetActive( tooLow );
		MinLevelLabel.text = string.Format( CymeVik.Localization.LocalizedString( "UI_SHOP_MIN_HERO_LEVEL" ), itemInfo.MinLevel );
		HotIndicator.SetActive( itemInfo.IsHot );

		RewardsScrollView.ResetPosition();
		foreach( var childTransform in RewardsScrollView.transform )
		{
			Transform childTrans = childTransform as Transform;
			if( childTrans && childTrans.gameObject )
				Destroy( childTrans.gameObject );
		}
		// Rows stack downward by height plus offset, as in the discount popup's reward list.
		float curY = 0;
		foreach( ItemsDB.RewardItemInfo rewardItemInfo in itemInfo.Rewards )
		{
			GameObject sampleItemObject = Instantiate( RewardItemInfoPrefab ) as GameObject;
			var origScale = sampleItemObject.transform.localScale;
			sampleItemObject.transform.parent = RewardsScrollView.transform;
			sampleItemObject.transform.localPosition = new Vector3( 0, curY, 0 );
			sampleItemObject.transform.localRotation = Quaternion.identity;
			sampleItemObject.transform.localScale = origScale;
			
			MainMenu.ItemsEnumerable.RewardInfoSlot item = sampleItemObject.GetComponent<MainMenu.ItemsEnumerable.RewardInfoSlot>();
			item.Init( new MainMenu.ItemsEnumerable.RewardInfoSlotAdapter( rewardItemInfo ), 0 );
			curY -= sampleItemObject.GetComponent<UIWidget>().height + RewardItemsOffset;
		}
		RewardsScrollView.ResetPosition();
	}

	public void OnBuyItemButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopItemInfoBuy", ShopItemId, 0 );
		// Invoked without a null check.
		OnBuyButtonClickHandler(ShopItemId);
	}

	public void OnCloseButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent( "Menu", "ShopItemInfoHide", ShopItemId, 0 );
		// Closing goes through SetItem(null), which hides the view and clears the stored id.
		SetItem(null);
	}
}
