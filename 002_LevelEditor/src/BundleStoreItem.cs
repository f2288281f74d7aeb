/*
 * Store row for one of two premium bundles, each made of three sub packs. Init maps the bundle ID
 * to its sub pack names and title, then works out ownership and sets the box images, button, mask
 * and price. Both ownership and the product bought depend on the weekend-sale flag, which switches
 * to separate weekend product IDs. A successful purchase credits the shop item's rewards to the
 * Wallet, reloads packages, redraws this row, tells the current scene to refresh and raises
 * onPurchased.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio;
using PriveLio.Store;
using PriveLio.Diagnostics;
using System;

public class BundleStoreItem : BMRecycler
{
    [SerializeField] tk2dSlicedSprite bg;
    [SerializeField] tk2dTextMesh titleText;

    [SerializeField] GameObject buyBtn;
    [SerializeField] GameObject mask;

    [SerializeField] tk2dSprite subItem;
    [SerializeField] tk2dSprite subItem2;
    [SerializeField] tk2dSprite subItem3;

    [SerializeField] BoxCollider buttonCollider;
    [SerializeField] tk2dSprite discountBadge;
    [SerializeField] tk2dTextMesh priceText;
    [SerializeField] tk2dTextMesh pressedPriceText;

    string bundleName;

    bool isPurchased;
    bool isWeekendSaleOn;

    public Action onPurchased;

    const string BUNDLE_ID_1 = "packagebundle";
    const string BUNDLE_ID_2 = "packagebundle2";

    /// <summary>
    /// Three pack names for the current bundle; box sprites are named image_box_ plus each one,
    /// e.g. image_box_lake.
    /// </summary>
    private List<string> subPacks = new List<string>();

    private List<string> bundle1SubPacks = new List<string>() { "lake", "fire", "mountain" };
    private List<string> bundle2SubPacks = new List<string>() { "balance", "harmony", "life" };

    public bool IsWeekendSaleOn
    {
        get { return isWeekendSaleOn; }
        set { isWeekendSaleOn = value; }
    }

    public void Init(string _bundleName, bool _isWeekendSaleOn = false)
    {
        bundleName = _bundleName;
        isWeekendSaleOn = _isWeekendSaleOn;
        if (bundleName == BUNDLE_ID_1)
        {
            subPacks = bundle1SubPacks;
            titleText.text = "Premium Set 1";
        }
        else if (bundleName == BUNDLE_ID_2)
        {
            subPacks = bundle2SubPacks;
            titleText.text = "Premium Set 2";
        }
        SetPurchaseState();
        SetSubPackImages();
        SetItemState();
    }

    void SetSubPackImages()
    {
        Debugger.Assert(subPacks.Count == 3, "BundleStoreItem.SetSubPackImages - subPacks count is wrong");

        subItem.SetSprite("image_box_" + subPacks[0]);
        subItem2.SetSprite("image_box_" + subPacks[1]);
        subItem3.SetSprite("image_box_" + subPacks[2]);
    }

    void SetPurchaseState()
    {
        // Owning the bundle product counts as purchased; otherwise every sub pack must be owned,
        // so owning lake and fire but not mountain still shows the buy button.
        isPurchased = Wallet.GetItemCount(GetBundleName()) > 0;        

        if (!isPurchased) // MFJ-534, 각 패키지 중에 하나라도 구매되지 않은 상태면 구입하도록 ui 변경. 2017-01-09
        {
            isPurchased = true;

            foreach (string subPack in subPacks)
            {
                if (Wallet.GetItemCount(subPack + "_package") == 0)
                {
                    isPurchased = false;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Call after the wallet changes outside this row to redraw ownership.
    /// </summary>
    public void UpdateItem()
    {
        SetPurchaseState();
        SetItemState();
    }

    void SetItemState()
    {
        // Purchased rows show the mask and turn off buttonCollider.
        buyBtn.SetActive(!isPurchased);
        mask.SetActive(isPurchased);
        buttonCollider.enabled = !isPurchased;

        string priceString = "$2.99";

        // Sale shows badge_50 at $2.99; otherwise badge_33 at $3.99. The same string goes to both
        // the normal and pressed labels.
        if (isWeekendSaleOn)
        {
            discountBadge.SetSprite("badge_50");
            priceString = "$2.99";
        }
        else
        {
            discountBadge.SetSprite("badge_33");
            priceString = "$3.99";
        }

        priceText.text = priceString;
        pressedPriceText.text = priceString;
    }

    public Vector2 GetBGSize()
    {
        var meshRenderer = bg.GetComponent<MeshRenderer>();
        // Returns the background's half-size from its renderer bounds in world units, with z
        // dropped.
        return meshRenderer.bounds.extents;
    }

    /// <summary>
    /// Maps the store ID to the product used for purchase and ownership: under the sale,
    /// packagebundle becomes weekendbundle and packagebundle2 becomes weekendbundle2, and other IDs
    /// give an empty string.
    /// </summary>
    string GetBundleName()
    {
        string retStr = string.Empty;
        if (isWeekendSaleOn)
        {
            if (bundleName == BUNDLE_ID_1)
            {
                retStr = "weekendbundle";
            }
            else if (bundleName == BUNDLE_ID_2)
            {
                retStr = "weekendbundle2";
            }
        }
        else
        {
            retStr = bundleName;
        }
        return retStr;
    }

    private void OnClickItem(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_common");

        PurchasePackageBundle(GetBundleName(), delegate (bool success)
        {
            if (success)
            {
                Director.SetupPackages();
                UpdateItem();
				SendMessageToScene();
                if (onPurchased != null)
                {
                    onPurchased();
                }
            }
        });
    }

    void PurchasePackageBundle(string bundleName, System.Action<bool> callback = null)
    {
        // The scene stays locked until the store answers; rewards are credited and saved once, and
        // the callback also runs on failure, with false.
        ShopItem shopItem = UncleBill.GetShopItemByID(bundleName);
        Debugger.Assert(shopItem != null, "PurchasePackage - Shop item is null");
        
        Scene.Lock("Loading...");
        UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, (success) =>
        {
            Scene.Unlock();

            if (success)
            {
                foreach(var reward in shopItem.rewards)
                {
                    Wallet.Gain(reward.itemId, reward.count, "iap");
                }
                Wallet.Save();
            }

            if (callback != null)
            {
                callback(success);
            }
        });
    }

	private void SendMessageToScene()
	{
        Debugger.Assert(Scene.CurrentScene() != null, "BundleStoreItem.SendMessageToScene - Scene.CurrentScene is null");

        // Refreshes whichever scene is open: PackageScene rebuilds its pack pager, LevelScene is
        // told to switch its UI with false, and MainScene needs nothing.
        switch (Scene.CurrentScene().name)
        {
            case "MainScene": //Main에서는 할 게 없음.
			break;
		case "PackageScene": //Package는 Package List가 업데이트 되어야 함.
			Scene.SendMessage<PackageSceneHandler>("SetupPackagePager", -1, SendMessageOptions.RequireReceiver);
			break;
		case "LevelScene":
			Scene.SendMessage<LevelSceneHandler>("SwitchUIWithAd", false, SendMessageOptions.RequireReceiver); //LevelScene에는 광고가 무조건 들어 있으니.
			break;
		}
	}
}
