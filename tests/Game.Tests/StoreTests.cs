using PriveLio;
using PriveLio.Store;
using UnityEngine;
using Xunit;

/// <summary>J17: the store's coin, video and paid items, the bundles, and the starter pack offer.</summary>
public class StoreTests : GameTest
{
    // The store's items by their place on their tab: coins_10 and coins_1350 on the coin tab,
    // heart_refill on the item tab.
    const int Video = 0, Refill = 1, Coins1350 = 1;

    static GameObject Child(string name) { return Scene.CurrentPopup().transform.Find(name).gameObject; }

    static bool Enabled(int item) { return Host.Find("StoreItem", item).transform.Find("btn").GetComponent<BoxCollider>().enabled; }

    [Fact]
    public void StoreSellsForCoinsHasNoVideoAndRefusesPaidItems()
    {
        Boot();
        HeartManager.UseHeart(2);
        Host.Click("OnClickPlay");
        Host.Click("OnClickClaim");
        Host.Wait(2);
        Host.Click("MenuOverlayHandler", 0, "OnClickStore");
        Assert.True(Child("coinTap").activeSelf);
        Assert.False(Host.Click("StoreItem", Video, "OnClickItem"));

        // Short of coins: back to the coin tab, nothing spent.
        Host.Click("OnClickItemTap");
        Assert.Contains("StorePopup/itemTap/bundleRoot/BundleStoreItem#1/titleText \"Premium Set 2\"", Host.Screen());
        Host.Click("StoreItem", Refill, "OnClickItem");
        Assert.True(Child("coinTap").activeSelf);
        Assert.Equal(1, CoinManager.Amount());

        CoinManager.Add(99, "game");
        Host.Click("OnClickItemTap");
        Assert.True(Child("itemTap").activeSelf);
        Host.Click("StoreItem", Refill, "OnClickItem");
        Assert.Equal(10, CoinManager.Amount());
        Assert.Equal(5, HeartManager.GetHeartCount());
        Assert.False(Enabled(Refill));

        Host.Click("OnClickCoinTap");
        Host.Click("StoreItem", Coins1350, "OnClickItem");
        Assert.False(Scene.IsLocked);
        Assert.False(HeartManager.IsUnlimitedOn());
    }

    [Fact]
    public void BillingDecidesBundlesAndTheStarterPackFromThePackageList()
    {
        Boot();
        Host.Click("OnClickPlay");
        Host.Click("OnClickClaim");
        Host.Wait(3);
        Assert.Contains("PackageScene/starterPackButton/starterPackTime \"71:59:5", Host.Screen());
        Host.Click("OnClickRight");
        Host.Wait(1);

        // Unpaid: the offer closes with true and nothing is granted.
        Host.Click("OnClickStarterPack");
        Host.Click("OnClickBuy");
        Assert.Empty(Scene.Popups);
        Assert.False(Scene.IsLocked);
        Assert.Equal(0, Wallet.GetItemCount("starterpack"));
        Assert.False(HeartManager.IsUnlimitedOn());

        Host.Click("OnClickStore");
        Host.Click("OnClickItemTap");
        Host.Click("BundleStoreItem", 0, "OnClickItem");
        Assert.False(Scene.IsLocked);
        Assert.Equal(0, Wallet.GetItemCount("packagebundle"));
        Assert.False(Host.Find("BundleStoreItem", 0).transform.Find("mask").gameObject.activeSelf);

        // Paid: the bundle is owned, and the package list behind the store is laid out again, back
        // on the last played package.
        UncleBill.AnswerPaid(true);
        Host.Click("BundleStoreItem", 0, "OnClickItem");
        Assert.Equal(1, Wallet.GetItemCount("packagebundle"));
        Assert.True(Host.Find("BundleStoreItem", 0).transform.Find("mask").gameObject.activeSelf);
        Assert.Contains("PackageScene/titleText \"" + DataContainer<Data.Root>.Data.packages[0].display + "\"", Host.Screen());
    }
}
