/*
 * An Android in-app purchase backend built on OpenIAB, limited to the Google store. OnInit
 * subscribes to the OpenIAB events and starts the library; once billing is reported supported,
 * product details are queried and cached in Products. Each answer schedules either a retry or a
 * later full refresh. A purchase goes from BuyItem to the store, then to server validation through
 * ConnectionManager, then to consumption, and IsPurchasing and PurchasingShopItemId carry that
 * single purchase across the asynchronous callbacks. Owned purchases in the inventory take the
 * same validate-and-consume path one at a time, marked by a null PurchasingShopItemId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Connection;
using Newtonsoft.Json.Linq;
using OnePF;
using UnityEngine;

namespace PurchaseManagerLayer
{
  public class PurchaseManagerAndroid : PurchaseManager
  {
    private const string PublicKey =
      // base 64 key from google
      "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    private const string PublicKeyIOS = "YOUR_STORE_PUBLIC_KEY";

    #region Query answers

    // Success
    private const int BILLING_RESPONSE_RESULT_OK = 0; // Success

    // Errors
    private const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1; // User pressed back or canceled a dialog
    private const int BILLING_RESPONSE_RESULT_SERVICE_UNAVAILABLE = 2; // Network connection is down

    // Billing API version is not supported for the type
    private const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;

    // Requested product is not available for purchase
    private const int BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE = 4;
    private const int BILLING_RESPONSE_RESULT_DEVELOPER_ERROR = 5; // Invalid arguments provided to the API
    private const int BILLING_RESPONSE_RESULT_ERROR = 6; // Fatal error during the API action
    private const int BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED = 7; // Failure to purchase since item is already owned
    private const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8; // Failure to consume since item is not owned

    #endregion

    /// <summary>
    /// Set true only by the billing-supported callback; it gates querying, buying and
    /// owned-purchase processing.
    /// </summary>
    private bool IsReady;
    /// <summary>
    /// The last successful inventory answer; ProcessNextOwnedPurchase takes owned SKUs from it.
    /// </summary>
    private Inventory _inventory;
    private bool IsQueryingProducts;
    /// <summary>
    /// True from the start of a purchase until the store purchase fails, validation fails or
    /// consumption ends; it blocks a second purchase meanwhile.
    /// </summary>
    private bool IsPurchasing;
    /// <summary>
    /// The shop item of the purchase in progress; null marks an owned purchase being replayed,
    /// which sends the callbacks to ProcessNextOwnedPurchase instead of reporting results.
    /// </summary>
    private string PurchasingShopItemId;

    /// <summary>
    /// Product details by SKU, filled from inventory answers.
    /// </summary>
    private Dictionary<string, SkuDetails> Products = new Dictionary<string, SkuDetails> ();
    /// <summary>
    /// SKUs still waiting for details; a SKU leaves only when an answer contains it, so missing
    /// ones stay queued for the retry.
    /// </summary>
    private HashSet<string> QueringProducts = new HashSet<string> ();
    /// <summary>
    /// Seconds before retrying a failed or incomplete query.
    /// </summary>
    public float RequeryProductsDelay = 60;
    /// <summary>
    /// Seconds between full refreshes once every queued SKU has arrived; 6 * 60 is six minutes.
    /// </summary>
    public float AutoupdateProductsDelay = 6 * 60;

    /// <summary>
    /// Maps store response codes: only 0 is Success, 1 is UserCanceled, 2 is ConnectionError, 7 and
    /// 8 are WrongPurchase, and any other code, such as 3 or 6, is Failed.
    /// </summary>
    private static PurchaseManager.PurchaseResult ToResult(int response)
    {
      switch (response) {
        case BILLING_RESPONSE_RESULT_OK:
          return PurchaseManager.PurchaseResult.Success;
        case BILLING_RESPONSE_RESULT_USER_CANCELED:
          return PurchaseManager.PurchaseResult.UserCanceled;
        case BILLING_RESPONSE_RESULT_SERVICE_UNAVAILABLE:
          return PurchaseManager.PurchaseResult.ConnectionError;
        case BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED:
        case BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED:
          return PurchaseManager.PurchaseResult.WrongPurchase;
        default:
          return PurchaseManager.PurchaseResult.Failed;
      }
    }

    /// <summary>
    /// Maps server validation errors: a connection error stays ConnectionError, a failed validation
    /// counts as WrongPurchase, and anything else is Failed.
    /// </summary>
    private static PurchaseManager.PurchaseResult ToResult(Connection.ConnectionHandlerContext context)
    {
      switch (context.ErrorCode) {
        case Connection.ErrorCode.ConnectionError:
          return PurchaseManager.PurchaseResult.ConnectionError;
        case Connection.ErrorCode.ValidationFailed:
          return PurchaseManager.PurchaseResult.WrongPurchase;
        default:
          return PurchaseManager.PurchaseResult.Failed;
      }
    }

    protected override void OnInit()
    {
      // Stays false until OpenIAB reports billing supported, so purchases before then fail and
      // queries only queue their SKUs.
      IsReady = false;

      OpenIABEventManager.billingSupportedEvent += onBillingSupported;
      OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;

      OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
      OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

      OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;
      OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;

      OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
      OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;

      // Only the Google store is allowed, and the library's own verification is skipped; purchases
      // are checked by the server through PurchaseGooglePlay instead.
      var options = new Options {
        checkInventoryTimeoutMs = 20000,
        discoveryTimeoutMs = 10000,
        checkInventory = false,
        verifyMode = OptionsVerifyMode.VERIFY_SKIP,
        availableStoreNames = new [] { OpenIAB_Android.STORE_GOOGLE },
        prefferedStoreNames = new [] { OpenIAB_Android.STORE_GOOGLE },
        storeKeys = new Dictionary<string, string> { { OpenIAB_Android.STORE_GOOGLE, PublicKey } },
        storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT
      };

      OpenIAB.init(options);

      DebugLog("Initialized");
    }

    /// <summary>
    /// Removes the same handlers OnInit added, so a later OnInit does not subscribe them twice.
    /// </summary>
    protected override void Cleanup()
    {
      IsReady = false;

      OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
      OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;

      OpenIABEventManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
      OpenIABEventManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;

      OpenIABEventManager.purchaseSucceededEvent -= purchaseSucceededEvent;
      OpenIABEventManager.purchaseFailedEvent -= purchaseFailedEvent;

      OpenIABEventManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
      OpenIABEventManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;

      DebugLog("Denitialized");
    }

    private void onBillingSupported()
    {
      DebugLog("Billing Supported");
      IsReady = true;
      // Sends any SKUs that were queued before billing became ready.
      QueryProductsInternal();
    }

    private void onBillingNotSupported(string error)
    {
      DebugLog("Billing Not Supported");
      IsReady = false;
    }

    public override List<ProductInfo> GetProducts()
    {
      // PriceValue is read in millionths: "1990000" becomes 1.99.
      var products = new List<ProductInfo>(Products.Count);

      foreach (var kvr in Products) {
        products.Add(new ProductInfo {
          ProductId = kvr.Value.Sku,
          Price = kvr.Value.Price,
          PriceNum = float.Parse(kvr.Value.PriceValue) / 1000000,
          CurrencyCode = kvr.Value.CurrencyCode
        });
      }
      return products;
    }

    public override void CheckTransactions()
    {
      // Queries only the SKUs that are not yet in Products.
      QueryProducts(forceUpdateAll: false);
    }

    private void QueryProducts(bool forceUpdateAll)
    {
      // Queues the SKU of each non-local shop item and discount: all of them when forceUpdateAll
      // is set, else only those without details; the HashSet drops duplicates.
      var shopItems = ItemsDB.GetAllShopItems();
      foreach (var shopItem in shopItems) {
        if (shopItem.IsLocalShop()) {
          continue;
        }
        if (forceUpdateAll || !Products.ContainsKey(shopItem.GetSku())) {
          DebugLog("Product to query: " + shopItem.GetSku());
          QueringProducts.Add(shopItem.GetSku());
        }
      }
      var shopDiscounts = ItemsDB.GetAllShopDiscounts();
      foreach (var discount in shopDiscounts) {
        if (discount.IsLocalShop()) {
          continue;
        }
        if (forceUpdateAll || !Products.ContainsKey(discount.GetSku())) {
          DebugLog("Product to query: " + discount.GetSku());
          QueringProducts.Add(discount.GetSku());
        }
      }
      QueryProductsInternal();
    }

    private void QueryProductsInternal()
    {
      // Only one query runs at a time; SKUs queued meanwhile stay in the set and go out with a
      // later query.
      if (IsReady && !IsQueryingProducts && QueringProducts.Count > 0) {
        DebugLog("Querying ptoducts: " + QueringProducts.Count);
        IsQueryingProducts = true;
        // The copy gives the request a snapshot of the queued SKUs.
        var skus = new string[QueringProducts.Count];
        QueringProducts.CopyTo(skus);
        OpenIAB.queryInventory(skus);
      } else {
        if (QueringProducts.Count == 0) {
          DebugLog("All products received!");
        } else {
          DebugLog(string.Format("Requery cancelled: IsReady={0}, IsQueryingProducts={1}, QueringProducts.Count={2}",
          IsReady, IsQueryingProducts, QueringProducts.Count));
        }
      }
    }

    private void queryInventorySucceededEvent(Inventory inventory)
    {
      _inventory = inventory;
      bool updated = false;
      IsQueryingProducts = false;
      DebugLog(string.Format("queryInventorySucceededEvent:\n{0}\n", _inventory.ToString()));

      var availableProducts = _inventory.GetAllAvailableSkus();
      // A known SKU is replaced only when its price text changed, and a new SKU is added; either
      // case fires one product-updated event after the loop.
      foreach (var product in availableProducts) {
        DebugLog(string.Format("Product Info: {0}", product.Sku));
        if (Products.ContainsKey(product.Sku)) {
          if (Products[product.Sku].Price != product.Price) {
            Products[product.Sku] = product;
            updated = true;
          }
        } else {
          Products.Add(product.Sku, product);
          updated = true;
        }
        QueringProducts.Remove(product.Sku);
      }
      DebugLog("Updated=" + updated);

      IsQueryingProducts = false;
      if (updated) {
        FireProductUpdatedEvent();
      }
      // If some SKUs still lack details, retry them after RequeryProductsDelay. Otherwise,
      // including when not ready, schedule a full refresh after AutoupdateProductsDelay, which
      // keeps the cycle going.
      if (IsReady && QueringProducts.Count > 0) {
        DebugLog("Scheduling requerying products in " + RequeryProductsDelay + " seconds..");
        ScheduleQuery(RequeryProductsDelay, () => {
          DebugLog("Purchase Manager: Requery products!");
          QueryProducts(forceUpdateAll: false);
        });
      } else {
        DebugLog("All products were updated!");
        ScheduleQuery(AutoupdateProductsDelay, () => {
          DebugLog("Purchase Manager: autorequerying products..");
          QueryProducts(forceUpdateAll: true);
        });

      }
    }

    private void queryInventoryFailedEvent(string error)
    {
      DebugLog("Query products failed with error: '" + error + "', requerying in " + RequeryProductsDelay + " seconds");
      IsQueryingProducts = false;
      // A failed query is retried later; the queue still holds its SKUs plus any others without
      // details.
      ScheduleQuery(RequeryProductsDelay, () => {
        DebugLog("Purchase Manager: Requery products!");
        QueryProducts(forceUpdateAll: false);
      });
    }

    public override void BuyItem(string shopItemId)
    {
      // Rejects the call when billing is not ready or another purchase is in progress, firing
      // Failed at once.
      if (!IsReady || IsPurchasing) {
        DebugLog("Purchase failed: purchase manager is not ready!");
        FirePurchaseResult(shopItemId, PurchaseResult.Failed);
        return;
      }
      var shopItemInfo = ItemsDB.GetShopItem(shopItemId);
      if (shopItemInfo == null) {
        DebugLog("ShopItem with id='" + shopItemId + "' not found!");
        FirePurchaseResult(shopItemId, PurchaseResult.Failed);
        return;
      }
      BuyItemInternal(shopItemInfo.GetSku(), shopItemId, null);
    }

    public override void BuyItemDiscounted(string discountId)
    {
      if (!IsReady || IsPurchasing) {
        DebugLog("Purchase failed: purchase manager is not ready!");
        // Failures of discounted purchases fire with a null shop item id.
        FirePurchaseResult(null, PurchaseResult.Failed);
        return;
      }
      var discountInfo = ItemsDB.GetShopDiscountInfo(discountId);
      if (discountInfo == null) {
        DebugLog("Discount with id='" + discountId + "' not found!");
        FirePurchaseResult(null, PurchaseResult.Failed);
        return;
      }
      // The purchase is recorded under the discount's shop item, and the discount id travels in
      // the payload.
      BuyItemInternal(discountInfo.GetSku(), discountInfo.ShopItemId, discountId);
    }

    private void BuyItemInternal(string productId, string shopItemId, string discountId)
    {
      // A SKU without cached details is only logged; the purchase still goes ahead.
      if (!Products.ContainsKey(productId)) {
        DebugLog("Product '" + productId + "' (for shopItemId='"
        + shopItemId + "') is not available yet!");
      }

      // Both fields must be set before the store call, because its callbacks read them to route
      // the result.
      PurchasingShopItemId = shopItemId;
      IsPurchasing = true;

      // The developer payload sent with the purchase: player, active hero, shop item and discount
      // id, which is null for plain purchases.
      var devInfo = new JObject();
      devInfo.Add("player_id", ConnectionManager.Instance.GetPlayerId());
      devInfo.Add("hero_guid", PlayerInfo.ActiveHero.HeroGuid);
      devInfo.Add("shop_item_id", shopItemId);
      devInfo.Add("discount_id", discountId);

      ConnectionManager.Instance.LogEvent(category: "Purchase", action: "PurchaseStart",
        label: string.Format("player_id={0};shop_item_id={1};hero_guid={2};discount_id={3}",
      ConnectionManager.Instance.GetPlayerId(), PlayerInfo.ActiveHero.HeroGuid, shopItemId, 
        discountId));
      OpenIAB.purchaseProduct(productId, devInfo.ToString());
    }
    
    private void purchaseSucceededEvent(Purchase purchase)
    {
      DebugLog("Purchase success: " + purchase + ", shopItemId: " + PurchasingShopItemId);
      DebugLog("Validating..");

      ConnectionManager.Instance.LogEvent(category: "Purchase", action: "PurchaseValidate",
        label: string.Format("player_id={0};shop_item_id={1};hero_guid={2}", ConnectionManager.Instance.GetPlayerId(),
        PlayerInfo.ActiveHero.HeroGuid, PurchasingShopItemId));

      // Store success is not final: the purchase goes to the server, and OnPurchaseValidationDone
      // goes on to consumption or failure.
      ConnectionManager.Instance.PurchaseGooglePlay(new PurchaseGooglePlayContext(purchase,
      OnPurchaseValidationDone));
    }

    private void purchaseFailedEvent(int response, string error)
    {
      DebugLog("Purchase failed: " + error + ", response: " + response + ", shopItemId='" + PurchasingShopItemId + "'");

      ConnectionManager.Instance.LogEvent(category: "Purchase", action: "PurchaseFailed",
        label: string.Format("player_id={0};shop_item_id={1};hero_guid={2};response={3}",
      ConnectionManager.Instance.GetPlayerId(), PlayerInfo.ActiveHero.HeroGuid,
        PurchasingShopItemId, response));

      // State is cleared before firing, so a listener can start the next purchase from its
      // handler.
      var purchasingShopItem = PurchasingShopItemId;
      IsPurchasing = false;
      PurchasingShopItemId = null;
      FirePurchaseResult(purchasingShopItem, ToResult(response));
    }

    void OnPurchaseValidationDone(Connection.ConnectionHandlerContext context)
    {
      // Validated purchases are consumed on the store, and the consume callbacks end the flow and
      // clear the state.
      if (context.Success) {
        DebugLog("Validation passsed! Consuming...");

        ConnectionManager.Instance.LogEvent(category: "Purchase", action: "PurchaseConsume",
          label: string.Format("player_id={0};shop_item_id={1};hero_guid={2}",
        ConnectionManager.Instance.GetPlayerId(), PlayerInfo.ActiveHero.HeroGuid, PurchasingShopItemId));

        // Expects the handler context to be the PurchaseGooglePlayContext given to
        // PurchaseGooglePlay, which holds the store purchase.
        var purchaseContext = context as PurchaseGooglePlayContext;
        OpenIAB.consumeProduct(purchaseContext._purchase);
      } else {
        var purchasingShopItem = PurchasingShopItemId;
        IsPurchasing = false;
        PurchasingShopItemId = null;
        // A named item reports the failure to listeners; a null one is an owned purchase, so the
        // queue moves on to the next one.
        if (!string.IsNullOrEmpty(purchasingShopItem)) {
          DebugLog("Purchase Validation failed: errorCode=" + context.ErrorCode
          + ", shopItemId='" + purchasingShopItem + "'");

          ConnectionManager.Instance.LogEvent(category: "Purchase", action: "PurchaseValidationFailed",
            label: string.Format("player_id={0};shop_item_id={1};hero_guid={2}",
          ConnectionManager.Instance.GetPlayerId(), PlayerInfo.ActiveHero.HeroGuid, purchasingShopItem));

          FirePurchaseResult(purchasingShopItem, ToResult(context));
        } else {
          ProcessNextOwnedPurchase();
        }
      }
    }

    private void consumePurchaseSucceededEvent(Purchase purchase)
    {
      // Consumption ends the purchase: state is cleared and the sale is logged with the cached
      // price and currency. Then listeners get Success, or the next owned purchase is processed.
      var purchasingShopItem = PurchasingShopItemId;
      IsPurchasing = false;
      PurchasingShopItemId = null;
      var info = GetProductInfo(purchase.Sku);
      ConnectionManager.Instance.LogPurchase(purchase.OrderId, purchase.Sku, purchase.ItemType,
      info.PriceNum, 1, info.CurrencyCode);
      DebugLog("Consume success: " + purchase + ", shopItemId="
      + (string.IsNullOrEmpty(purchasingShopItem) ? "auto" : purchasingShopItem));
      if (!string.IsNullOrEmpty(purchasingShopItem)) {
        ConnectionManager.Instance.LogEvent(category: "Purchase", action: "PurchaseSuccess",
          label: string.Format("player_id={0};shop_item_id={1};hero_guid={2}",
        ConnectionManager.Instance.GetPlayerId(), PlayerInfo.ActiveHero.HeroGuid, purchasingShopItem));

        OnPurchaseResult.Invoke(purchasingShopItem, PurchaseResult.Success);
      } else {
        ProcessNextOwnedPurchase();
      }
    }

    private void consumePurchaseFailedEvent(string error)
    {
      var purchasingShopItem = PurchasingShopItemId;
      IsPurchasing = false;
      PurchasingShopItemId = null;
      DebugLog("Consume failed with error: " + error + ", shopItemId=" +
      (string.IsNullOrEmpty(purchasingShopItem) ? "auto" : purchasingShopItem));

      // A consume that fails after validation passed reports WrongPurchase for a named item.
      if (!string.IsNullOrEmpty(purchasingShopItem)) {
        ConnectionManager.Instance.LogEvent(category: "Purchase", action: "PurchaseConsumeFailed",
          label: string.Format("player_id={0};shop_item_id={1};hero_guid={2}",
        ConnectionManager.Instance.GetPlayerId(), PlayerInfo.ActiveHero.HeroGuid, purchasingShopItem));

        OnPurchaseResult.Invoke(purchasingShopItem, PurchaseResult.WrongPurchase);
      } else {
        ProcessNextOwnedPurchase();
      }
    }

    public override void InitializeAfterLogin()
    {
      // Reports itself initialized at once; no other work is done after login.
      FireInitializedEvent();
    }

    public override void ProcessOwnedPurchases()
    {
      ProcessNextOwnedPurchase();
    }

    private void ProcessNextOwnedPurchase()
    {
      // Takes the first owned SKU and validates it with PurchasingShopItemId null. Each validation
      // or consume callback for it calls back here, so owned purchases run one by one until none
      // remain, or until the manager is busy or not ready.
      if (IsReady && !IsPurchasing && _inventory != null && _inventory.GetAllOwnedSkus().Count > 0) {
        var ownedSkus = _inventory.GetAllOwnedSkus();
        IsPurchasing = true;
        PurchasingShopItemId = null;
        // Get purchase to check
        var purchase = _inventory.GetPurchase(ownedSkus[0]);
        // Remove from available items  so it never checks in futher
        _inventory.ErasePurchase(purchase.Sku);
        ConnectionManager.Instance.PurchaseGooglePlay(new PurchaseGooglePlayContext(purchase,
        OnPurchaseValidationDone));
      } else {
        // Reached when nothing is left or processing cannot start; both cases announce that owned
        // purchases are done.
        DebugLog("Owned purchases done: IsReady" + IsReady + ", IsPurchasing="
        + IsPurchasing + ", OwnedPurchases.Count=" + (_inventory != null ? _inventory.GetAllOwnedSkus().Count.ToString() : "0"));
        FireOwnedPurchasesDoneEvent();
      }
    }
  }
}
