// Stand-in for the maker's wallet (PriveLio.Wallet, InventoryItem): item counts by id, kept in
// PlayerPrefs under "BM_WALLET" on Save. A new player starts with 5 hearts.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace PriveLio
{
    public class InventoryItem
    {
        public string id;
        public int count;
    }

    public static class Wallet
    {
        const string Key = "BM_WALLET";
        static Dictionary<string, int> items;

        public static event Action<InventoryItem, int> itemChangedCallback;

        static Wallet()
        {
            EngineHost.Resetting += () => { items = null; itemChangedCallback = null; };
        }

        static Dictionary<string, int> Items
        {
            get
            {
                if (items == null)
                {
                    items = PlayerPrefs.HasKey(Key)
                        ? JsonSerializer.Deserialize<Dictionary<string, int>>(PlayerPrefs.GetString(Key, "{}"))
                        : new Dictionary<string, int> { { "heart", 5 } };
                }
                return items;
            }
        }

        public static bool IsValid() { return true; }

        public static int GetItemCount(string itemId)
        {
            int n;
            return Items.TryGetValue(itemId, out n) ? n : 0;
        }

        public static void Gain(string itemId, int count, string where = null) { Change(itemId, count); }

        /// <summary>Takes the items away; false, and nothing taken, when there are not enough.</summary>
        public static bool Use(string itemId, int count, string where = null)
        {
            if (GetItemCount(itemId) < count) return false;
            Change(itemId, -count);
            return true;
        }

        static void Change(string itemId, int delta)
        {
            int n = GetItemCount(itemId) + delta;
            Items[itemId] = n;
            if (itemChangedCallback != null) itemChangedCallback(new InventoryItem { id = itemId, count = n }, n);
        }

        public static void Save()
        {
            PlayerPrefs.SetString(Key, JsonSerializer.Serialize(Items));
            PlayerPrefs.Save();
        }
    }
}
