/*
 * Wraps the Wallet's coin item behind static calls on the singleton. Adds and spends are saved at
 * once and raise onUpdateCoin. Start also hooks Wallet.itemChangedCallback, so coin changes
 * reported by the Wallet raise it too. Coin purchases go through the store, credit every reward
 * and then notify listeners.
 */
using UnityEngine;
using System;

using PriveLio;
using PriveLio.Store;
using PriveLio.Diagnostics;

public class CoinManager : SingletonMonoBehaviour<CoinManager>
{
    public static System.Action onUpdateCoin;
    private static bool isBusy = false;
    private void Start()
    {
        Wallet.itemChangedCallback += OnMsgItemChange;
    }

    /// <summary>
    /// Only coin changes are passed on; other wallet items are ignored.
    /// </summary>
    void OnMsgItemChange(InventoryItem item, int count )
    {
        if (item.id == "coin")
        {
            if (onUpdateCoin != null)
            {
                onUpdateCoin();
            }
        }
    }

    #region property

    public int CoinAmount { get { return Wallet.GetItemCount("coin"); } }

    #endregion

    #region public

    public static int Amount()
    {
        return Instance.CoinAmount;
    }

    public static bool HasEnoughCoin(int amount)
    {
        return Instance.HasCoin(amount);
    }
    
    public static void Add(int amount, string where = "")
    {
        Instance.AddCoin( amount, where );
    }

    public static void BuyCoinItem(string id, System.Action<bool> callback = null)
    {
        Instance.BuyCoinItemInternal(id, callback);
    }

    public static void Use(int amount, string where = "")
    {
        Instance.UseCoin( amount, where );
    }

    #endregion

    public bool HasCoin(int amount)
    {
        // Inclusive: holding exactly the amount counts as enough.
        return CoinAmount >= amount;
    }

    public void AddCoin(int amount, string where = "")
    {
        Wallet.Gain("coin", amount, null);
        Wallet.Save();
        
        // Analytics event only for a positive amount with a non-empty place name; the default
        // empty where skips it.
        if (amount > 0 && where != string.Empty)
        {
            DWATTHelper.logEvent("Buy_Item", "Coin", amount, where);
        }

        if (onUpdateCoin != null)
        {
            onUpdateCoin();
        }
    }

    public void BuyCoinItemInternal(string id, System.Action<bool> callback = null)
    {
        // The scene is locked for the whole store request and unlocked before rewards are handled;
        // each reward is saved as soon as it is credited.
        ShopItem shopItem = UncleBill.GetShopItemByID(id);

        Scene.Lock("Loading...");
        UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, (success) =>
        {
            Scene.Unlock();
            
            if (success)
            {
                foreach (var reward in shopItem.rewards)
                {
                    Wallet.Gain(reward.itemId, reward.count, "iap");
                    Wallet.Save();
                }

                if (onUpdateCoin != null)
                {
                    onUpdateCoin();
                }
            }

            if (callback != null)
            {
                callback(success);
            }
        });
    }

    public void UseCoin(int amount, string where)
    {
        // Callers are expected to check HasEnoughCoin first; the assert flags spending more than
        // is held.
        Debugger.Assert(amount <= CoinAmount, "CoinManager.Use - amount is larger than coins in deposit");

        Wallet.Use("coin", amount, null);
        Wallet.Save();

        if (amount > 0 && where != string.Empty)
        {
            DWATTHelper.logEvent("Use_Item", "Coin", amount, where);
        }
        
        if (onUpdateCoin != null)
        {
            onUpdateCoin();
        }
    }
}
