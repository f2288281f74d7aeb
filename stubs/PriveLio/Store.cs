// Stand-in for the maker's billing service (PriveLio.Store.UncleBill, ShopItem). It answers
// unpaid: every purchase calls back with failure and nothing is restored. Only a test's own call
// to AnswerPaid makes it answer paid, until the engine is reset. A shop item grants one item of its
// own id.
using System;

namespace PriveLio.Store
{
    public class ShopItem
    {
        public class Package
        {
            public string itemId;
            public int count;
        }

        readonly string id;
        public bool consumable = true;
        public Package[] rewards;

        internal ShopItem(string id)
        {
            this.id = id;
            rewards = new[] { new Package { itemId = id, count = 1 } };
        }

        public string GetPriceID() { return id; }
    }

    public static class UncleBill
    {
        static bool paid;

        static UncleBill()
        {
            UnityEngine.EngineHost.Resetting += () => paid = false;
        }

        /// <summary>For tests only: whether purchases succeed from now on.</summary>
        public static void AnswerPaid(bool value) { paid = value; }

        public static bool IsRich { get { return false; } }

        public static ShopItem GetShopItemByID(string id) { return new ShopItem(id); }

        public static void AskForBuy(string priceId, bool consumable, Action<bool> onResult)
        {
            onResult(paid);
        }

        public static void RestoreAllPurchases(Action<string[]> onRestored)
        {
            onRestored(null);
        }
    }
}
