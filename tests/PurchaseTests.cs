/*
 * Tests in-app purchases. One path is the Google Play flow through a PurchaseManager built the way
 * the LoginScreen scene builds it. The other hands paid orders straight to Server.PurchaseAmazon
 * and Server.PurchaseAppStore. OpenIAB.TestSetNextPurchasePaid decides whether the next store
 * purchase is paid. results collects what OnPurchaseResult reports, and orders keeps each paid
 * order so Dispose can consume it.
 */
using System.Collections.Generic;
using Connection;
using OnePF;
using PurchaseManagerLayer;
using UnityEngine;
using Xunit;

public class PurchaseTests : ShopperGame
{
    readonly List<PurchaseManager.PurchaseResult> results = new List<PurchaseManager.PurchaseResult>();
    readonly List<Purchase> orders = new List<Purchase>();

    public override void Dispose()
    {
        // Reset so that the next test starts with unpaid purchases.
        OpenIAB.TestSetNextPurchasePaid(false);
        // The orders handed over directly were never consumed: the store forgets them here.
        foreach (var order in orders) OpenIAB.consumeProduct(order);
        base.Dispose();
    }

    /// <summary>The purchase manager as the LoginScreen scene builds it, listened to as the shop panel does.</summary>
    PurchaseManager BuildPurchaseManager()
    {
        var go = new GameObject("PurchaseManager");
        // Adding the component to an inactive object delays its Awake until SetActive(true), as
        // happens when a scene loads.
        go.SetActive(false);
        go.AddComponent<PurchaseManagerAndroid>();
        go.SetActive(true);
        PurchaseManager.Instance.OnPurchaseResult += (id, result) => results.Add(result);
        return PurchaseManager.Instance;
    }

    /// <summary>Buys as the shop panel does and runs the game until the store flow reports its result.</summary>
    PurchaseManager.PurchaseResult Buy(string shopItemId)
    {
        results.Clear();
        PurchaseManager.Instance.BuyItem(shopItemId);
        Assert.True(PlayerLoop.RunUntil(() => results.Count > 0, 10000), "the purchase did not finish");
        // Runs a little longer so that a duplicate result would arrive before Assert.Single checks
        // that there is exactly one.
        PlayerLoop.RunUntil(() => false, 100);
        Assert.Single(results);
        return results[0];
    }

    /// <summary>A paid order from the store, as the Amazon and App Store plug-ins hand one over.</summary>
    Purchase PaidOrder(string productId)
    {
        Purchase paid = null;
        System.Action<Purchase> take = p => paid = p;
        // The handler is removed right after purchaseProduct, so the order is caught only if the
        // event fires during that call.
        OpenIABEventManager.purchaseSucceededEvent += take;
        OpenIAB.TestSetNextPurchasePaid(true);
        OpenIAB.purchaseProduct(productId, "{}");
        OpenIABEventManager.purchaseSucceededEvent -= take;
        Assert.NotNull(paid);
        orders.Add(paid);
        return paid;
    }

    [Fact]
    public void AGooglePlayPurchaseGrantsItsCrystalsOnceAndOnlyWhenTheStoreIsPaid()
    {
        BuildPurchaseManager();
        // An unpaid store purchase is reported as UserCanceled and grants no crystals.
        Assert.Equal(PurchaseManager.PurchaseResult.UserCanceled, Buy("shop_crystals_small"));
        Assert.Equal(0, Player.Crystals);

        OpenIAB.TestSetNextPurchasePaid(true);
        Assert.Equal(PurchaseManager.PurchaseResult.Success, Buy("shop_crystals_small"));
        Assert.Equal(50, Player.Crystals);

        // The paid flag covers one purchase only: the next one is unpaid again and the crystals
        // stay at 50.
        Assert.Equal(PurchaseManager.PurchaseResult.UserCanceled, Buy("shop_crystals_small"));
        Assert.Equal(50, Player.Crystals);
    }

    [Fact]
    public void ADestroyedPurchaseManagerNoLongerAnswersTheStore()
    {
        // The first manager is destroyed and a frame runs before a second one is built. A single
        // result shows the destroyed manager no longer answers.
        Object.Destroy(BuildPurchaseManager().gameObject);
        PlayerLoop.Step();
        BuildPurchaseManager();

        OpenIAB.TestSetNextPurchasePaid(true);
        Assert.Equal(PurchaseManager.PurchaseResult.Success, Buy("shop_crystals_big"));
        Assert.Equal(300, Player.Crystals);
    }

    [Fact]
    public void AmazonAndAppStoreOrdersGrantTheirProductAndUnknownProductsAreRefused()
    {
        var amazon = Request(new PurchaseAmazonContext(PaidOrder("starter_pack"), OnFinished), Server.PurchaseAmazon);
        Assert.True(amazon.Success);
        Assert.Equal(500, Player.Gold);
        Assert.Equal(50, Player.Crystals);
        Assert.NotNull(Item("chest_wooden"));

        var appStore = Request(new PurchaseAppStoreContext(PaidOrder("crystals_big"), OnFinished), Server.PurchaseAppStore);
        Assert.True(appStore.Success);
        Assert.Equal(350, Player.Crystals);

        // An unknown product id is refused with CantBuyItem on both paths and grants nothing, so
        // the crystals stay at 350.
        Assert.Equal(ErrorCode.CantBuyItem, Request(new PurchaseAmazonContext(PaidOrder("no_such_product"), OnFinished), Server.PurchaseAmazon).ErrorCode);
        Assert.Equal(ErrorCode.CantBuyItem, Request(new PurchaseAppStoreContext(PaidOrder("no_such_product"), OnFinished), Server.PurchaseAppStore).ErrorCode);
        Assert.Equal(350, Player.Crystals);
    }
}
