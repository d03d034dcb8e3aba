using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base MonoBehaviour for handling in-app purchase operations.
/// </summary>
public abstract class PurchaseManager : MonoBehaviour
{
	/// <summary>
	/// Result of the purchase operation.
	/// </summary>
	public enum PurchaseResult
	{
		Success,
		UserCanceled,
		ConnectionError,
		WrongPurchase,
		Failed,
		PurchasesDisabled
	}

	public class ProductInfo
	{
		public string ProductId;
		public string Price;
		public string CurrencyCode;
		public float PriceNum;
	}

	/// <summary>
	/// Global reference to the single instance of InAppPurchaseManager.
	/// </summary>
	public static PurchaseManager Instance { get; private set; }

	/// <summary>
	/// Called when list of products is updated.
	/// </summary>
	public Action OnProductsUpdated;

	/// <summary>
	/// Called on initialization (asynchronous).
	/// </summary>
	public Action OnInitialized;

	/// <summary>
	/// Called after all owned purchases processed.
	/// </summary>
	public Action OnOwnedPurchasesDone;

	/// <summary>
	/// Called on purchase result for some item.
	/// </summary>
	public Action<string, PurchaseResult> OnPurchaseResult;

	public Action<string> OnDebugLog;

	private UILabel debugOutputLabel;

	protected void Awake()
	{
		// Only the first instance survives; a later one destroys its own GameObject before OnInit,
		// so subclass store setup runs once.
		if (Instance != null)
		{
			Destroy(this.gameObject);
			return;
		}
		Instance = this;

		OnInit();

		DontDestroyOnLoad(this.gameObject);
	}

	protected void OnDestroy()
	{
		// Only the live instance clears Instance and detaches its store handlers, so destroying a
		// rejected duplicate (which never attached any) leaves the reference intact.
		if (Instance == this)
		{
			Cleanup();
			Instance = null;
		}
	}

	/// <summary>
	/// Initializes before Awake.
	/// Subclass should initiate billing here.
	/// </summary>
	protected virtual void OnInit()
	{
		DebugLog("PurchaseManager.OnInit is unsupported on this platform!");
	}

	/// <summary>
	/// Cleans this MonoBehaviour on destroy.
	/// </summary>
	protected virtual void Cleanup()
	{
		DebugLog("PurchaseManager.Cleanup is unsupported on this platform!");
	}

	/// <summary>
	/// Checks not-finished transactions to recover via network (if necessary).
	/// </summary>
	public virtual void CheckTransactions()
	{
		DebugLog("PurchaseManager.CheckTransaction is unsupported on this platform!");
	}

	/// <summary>
	/// After login, fires LoginFinished.
	/// </summary>
	public virtual void InitializeAfterLogin()
	{
		DebugLog("PurchaseManager.InitializeAfterLogin is unsupported on this platform!");
		// Without a store, initialization completes at once so listeners are not left waiting.
		FireInitializedEvent();
	}

	/// <summary>
	/// Applies local results of non-processed purchases.
	/// </summary>
	public virtual void ProcessOwnedPurchases()
	{
		DebugLog("PurchaseManager.ProcessOwnedPurchases is unsupported on this platform!");
		FireOwnedPurchasesDoneEvent();
	}

	public virtual ProductInfo GetProductInfo(string productId)
	{
		var products = GetProducts();
		if (products != null)
		{
			foreach (var p in products)
			{
				if (p.ProductId == productId)
					return p;
			}
		}

		// Fallback for unknown products: empty ProductId and zero PriceNum, with Price holding
		// display text instead of an amount.
		return new ProductInfo {
			ProductId    = "",
			Price        = CymeVik.Localization.LocalizedString("UI_SHOP_PURCHASE_NOT_AVAILABLE"),
			PriceNum     = 0,
			CurrencyCode = "USD",
		};
	}

	/// <summary>
	/// Returns available products.
	/// Null if not loaded yet.
	/// </summary>
	public virtual List<ProductInfo> GetProducts()
	{
		return null;
	}

	/// <summary>
	/// Starts buy flow for given shopItemId.
	/// </summary>
	public virtual void BuyItem(string shopItemId)
	{
		DebugLog("PurchaseManager.BuyItem is unsupported on this platform!");
		// Without a store, the purchase goes through CheatBuyItem and only Success or Failed is
		// reported.
		Connection.ConnectionManager.Instance.CheatBuyItem(new Connection.BuyItemContext(shopItemId, (ctx) => FirePurchaseResult(shopItemId, ctx.Success ? PurchaseResult.Success : PurchaseResult.Failed)));
	}

	/// <summary>
	/// Starts buy flow for given discountId.
	/// </summary>
	public virtual void BuyItemDiscounted(string discountId)
	{
		DebugLog("PurchaseManager.BuyItem is unsupported on this platform!");
		Connection.ConnectionManager.Instance.CheatBuyItem(new Connection.BuyItemContext(ItemsDB.GetShopDiscountInfo(discountId).ShopItemId, (ctx) => FirePurchaseResult(ItemsDB.GetShopDiscountInfo(discountId).ShopItemId, ctx.Success ? PurchaseResult.Success : PurchaseResult.Failed)));
	}

	/// <summary>
	/// Listener exceptions are logged and swallowed so the store flow continues; a throwing handler
	/// still stops later handlers in the same multicast delegate. The same applies to the Fire
	/// methods below.
	/// </summary>
	protected void FireProductUpdatedEvent()
	{
		try
		{
			if (OnProductsUpdated != null)
				OnProductsUpdated();
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	protected void FirePurchaseResult(string storeItemId, PurchaseResult result)
	{
		try
		{
			if (OnPurchaseResult != null)
				OnPurchaseResult(storeItemId, result);
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	protected void FireInitializedEvent()
	{
		try
		{
			if (OnInitialized != null)
				OnInitialized();
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	protected void FireOwnedPurchasesDoneEvent()
	{
		try
		{
			if (OnOwnedPurchasesDone != null)
				OnOwnedPurchasesDone();
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}
	}

	protected void DebugLog(string str)
	{
		if (debugOutputLabel)
		{
			// Newest lines are prepended; past 2000 characters the text is cut to its first 1000,
			// e.g. 2100 characters keep the newest 1000.
			debugOutputLabel.text = str + '\n' + debugOutputLabel.text;
			if (debugOutputLabel.text.Length > 2000)
				debugOutputLabel.text = debugOutputLabel.text.Substring(0, 1000);
		}
		// A subscriber replaces Debug.Log output rather than adding to it.
		if (OnDebugLog != null)
			OnDebugLog(str);
		else
			Debug.Log(str);
	}

	protected virtual void Start()
	{
		// The label is found in Start, after Awake has run OnInit, so messages logged from OnInit
		// never reach it.
		debugOutputLabel = GetComponentInChildren<UILabel>();
	}

	protected void ScheduleQuery(float delaySeconds, Action query)
	{
		StartCoroutine(SheduleQueryRoutine(delaySeconds, query));
	}

	IEnumerator SheduleQueryRoutine(float delaySeconds, Action query)
	{
		// Real time ignores Time.timeScale. A delay of zero or less runs the query inside
		// StartCoroutine; if the object is destroyed first the query never runs.
		var start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + delaySeconds) yield return null;
		query();
	}
}
