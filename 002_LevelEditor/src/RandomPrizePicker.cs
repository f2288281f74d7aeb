/*
 * Rolls random rewards for a cleared level and returns them as a dictionary keyed by prize code. A
 * single lazily created instance holds the chance tables. Each pick first calls SwitchChances to
 * load the tables for a first or a repeat clear, normal or daily, then rolls each prize kind
 * against a number from 0 to 9999. Coin amount, item index, collection and collectable count each
 * come from a cumulative table walk, where a weight w covers w*100 of those values.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;
using System;

public class RandomPrizePicker {
    /// <summary>
    /// Keys of the returned dictionary: COIN maps to a coin amount, ITEM maps to an item index from
    /// 0 to 3, and a collectable key is 10 plus the chosen collection value, mapping to a count.
    /// </summary>
    public enum PrizeType {
        COIN = 99,
        ITEM = 98,
        COLLECTABLE_0 = 10,
        COLLECTABLE_1 = 11,
        COLLECTABLE_2 = 12,
        COLLECTABLE_3 = 13,
    }

    static RandomPrizePicker instance;

    /// <summary>
    /// These are percentages. A roll passes when a value from 0 to 9999 is at most the percentage
    /// times 100.
    /// </summary>
    float coinChance = 100f; // actually 100%
    float itemChance = 20f; // actually 20%
    float collectionChance = 70.0f; // actually 70%
    /// <summary>
    /// Weights per coin amount in percent, where entry i stands for i + 1 coins.
    /// </summary>
    int[] coinChances = new int[10] {
        8, 10, 12, 14, 16, 12, 10, 8, 6, 4
    };
    /// <summary>
    /// Weights for item indexes 0 to 3, named by GetItemNameByIndex. SwitchChances never changes
    /// this table.
    /// </summary>
    int[] itemChances = new int[4] {
        30, 20, 20, 30
    };
    /// <summary>
    /// Each candidate collection adds this share to the running threshold in PickCollectable.
    /// </summary>
    float collectionSelectChance = 33.33f; // actually 33.33%
    /// <summary>
    /// Weights for collectable counts 1, 2 and 3.
    /// </summary>
    int[] collectableCountChances = new int[3] {
        70, 20, 10
    };

    private RandomPrizePicker() {
    }

    static System.Random picker = new System.Random();

    /// <summary>
    /// One generator, seeded once, makes every roll, so rolls made close together differ.
    /// </summary>
    static System.Random Picker {
        get {
            return picker;
        }
    }

    /// <param name="pack">Current pack number the user was playing.</param>
    /// <param name="lv">Current level the user was playing. Do consider reflecting newly clear to calculation.</param>
    public static Dictionary<int, int> PickPrizes(Package pack, Data.Level lv, bool isDaily = false) {
        // Creates the shared instance on first use. Every pick rewrites the tables it reads, so
        // results depend only on the SwitchChances case, not on earlier calls.
        if (instance == null) {
            instance = new RandomPrizePicker();
        }

        if (isDaily) {
            // Daily levels get coins and items only, and pack is not read.
            return instance.PickDailyPrizesInternal(lv);
        }

        // pack, lv를 변수로 주면 각 lv의 클리어 기록에 따른 확률변동 적용가능
        return instance.PickPrizesInternal(pack, lv);
    }

    public static Dictionary<int, int> TestPickPrizes(bool isDaily = false, bool forceTest = false, bool forceValue = false) {
        if (instance == null) {
            instance = new RandomPrizePicker();
        }

        if (isDaily) {
            // Uses the first level of the first daily pack, or of the first package, from the
            // loaded data, so that data must hold at least one of each.
            return instance.PickDailyPrizesInternal(DataContainer<Root>.Data.dailyPacks[0].levels[0], forceTest, forceValue);
        }

        return instance.PickPrizesInternal(DataContainer<Root>.Data.packages[0], DataContainer<Root>.Data.packages[0].levels[0], forceTest, forceValue);
    }

    /// <summary>
    /// Maps 0 to 3 to item names; any other index yields an empty string.
    /// </summary>
    public static string GetItemNameByIndex(int index) {
        string retVal = string.Empty;

        if (index == 0) {
            retVal = "hint";
        }
        else if (index == 1) {
            retVal = "shuffle";
        }
        else if (index == 2) {
            retVal = "bomb";
        }
        else if (index == 3) {
            retVal = "timer";
        }

        return retVal;
    }

    #region Internals

    private Dictionary<int, int> PickPrizesInternal(Package pack, Data.Level lv, bool forceTest = false, bool forceValue = false) {
        Dictionary<int, int> prizeSheet = new Dictionary<int, int>();

        // Only a clear count of exactly 1 selects the first-clear tables. A count of 0 takes the
        // repeat tables, so the current clear must already be recorded.
        bool isFirstClear = lv.record.clearCount == 1;
        SwitchChances(isFirstClear);

        int value = Picker.Next(0, 10000);
        // For example, with coinChance 30 the roll passes when the value is 0 to 3000.
        if (value <= (int)(coinChance * 100f)) {
            prizeSheet.Add((int)PrizeType.COIN, PickCoinAmount());
        }

        value = Picker.Next(0, 10000);
        if (value <= (int)(itemChance * 100f)) {
            prizeSheet.Add((int)PrizeType.ITEM, PickItem());
        }

        value = Picker.Next(0, 10000);
        if (value <= (int)(collectionChance * 100f)) {
            // The level index selects this level's collection list from the pack, and the list is
            // copied before picking.
            int[] sortedCols = pack.collections[lv.index].collection;
            // The key is 10 plus the chosen collection value, so collection 2 gives key 12, with a
            // count from PickCollectableCount.
            prizeSheet.Add((int)PrizeType.COLLECTABLE_0 + PickCollectable(new List<int>(sortedCols)), PickCollectableCount());
        }

        return prizeSheet;
    }

    private Dictionary<int, int> PickDailyPrizesInternal(Data.Level lv, bool forceTest = false, bool forceValue = false) {
        Dictionary<int, int> prizeSheet = new Dictionary<int, int>();

        bool isFirstClear = lv.record.clearCount == 1;
        // Daily tables set collectionChance to 0, and this method does not roll collections at
        // all.
        SwitchChances(isFirstClear, true);

        int value = Picker.Next(0, 10000);
        if (value <= (int)(coinChance * 100f)) {
            prizeSheet.Add((int)PrizeType.COIN, PickCoinAmount());
        }

        value = Picker.Next(0, 10000);
        if (value <= (int)(itemChance * 100f)) {
            prizeSheet.Add((int)PrizeType.ITEM, PickItem());
        }

        return prizeSheet;
    }

    /// <summary>
    /// Every branch rewrites coinChance, itemChance, collectionChance, coinChances and
    /// collectableCountChances, so these fields hold whichever case ran last.
    /// </summary>
    private void SwitchChances(bool isFirstClear, bool isDaily = false) {
        if (isFirstClear) {
            if (isDaily) {
                // 신규 획득종류 비율
                coinChance = 100f;
                itemChance = 10f;
                collectionChance = 0f;
                coinChances = new int[10] {
                    10, 20, 40, 20, 10, 0, 0, 0, 0, 0
                };
                collectableCountChances = new int[3] {
                    0, 0, 0
                };
            }
            else {
                coinChance = 100f;
                itemChance = 10f;
                collectionChance = 100f;
                coinChances = new int[10] {
                    10, 20, 40, 20, 10, 0, 0, 0, 0, 0
                };
                collectableCountChances = new int[3] {
                    60, 30, 10
                };
            }
        }
        else {
            // 두번째 클리어 부터 획득 확률 비율
            if (isDaily) {
                coinChance = 100f;
                itemChance = 5f;
                collectionChance = 0f;
                coinChances = new int[5] {
                    60, 30, 10, 0, 0
                };
                collectableCountChances = new int[3] {
                    0, 0, 0
                };
            }
            else {
                // Repeat normal clears give coins 30 percent of the time but always roll a
                // collectable.
                coinChance = 30f;
                itemChance = 5f;
                collectionChance = 100f;
                coinChances = new int[5] {
                    60, 30, 10, 0, 0
                };
                collectableCountChances = new int[3] {
                    10, 60, 30
                };
            }
        }
    }

    /// <summary>
    /// Walks the cumulative weights. With the first-clear table 10, 20, 40, 20, 10 the thresholds
    /// are 1000, 3000, 7000, 9000 and 10000, so a roll of 2500 stops at index 1 and gives 2 coins.
    /// It returns 0 only if the weights sum below the roll.
    /// </summary>
    private int PickCoinAmount() {
        int value = Picker.Next(0, 10000);
        int amount = 0;
        int dice = 0;
        for (int i = 0; i < coinChances.Length; i++) {
            dice += (coinChances[i] * 100);
            if (value <= dice) {
                amount = i + 1;
                break;
            }
        }

        return amount;
    }

    /// <summary>
    /// With weights 30, 20, 20, 30 the thresholds are 3000, 5000, 7000 and 10000, so a roll of 4000
    /// returns index 1. The result is an index, not a count.
    /// </summary>
    private int PickItem() {
        int value = Picker.Next(0, 10000);
        int itemIndex = 0;
        int dice = 0;
        for (int i = 0; i < itemChances.Length; i++) {
            dice += itemChances[i] * 100;
            if (value <= dice) {
                itemIndex = i;
                break;
            }
        }

        return itemIndex;
    }

    /// <summary>
    /// Each collection, in list order, adds about 3333 to the threshold. With three entries the
    /// thresholds are about 3333, 6666 and 9999, so each is chosen about a third of the time. If
    /// the roll exceeds the last threshold, as can happen with one or two entries, or the list is
    /// empty, 0 is returned.
    /// </summary>
    private int PickCollectable(List<int> collectables) {
        int value = Picker.Next(0, 10000);
        int selectedCollection = 0;
        int dice = 0;
        foreach (int col in collectables) {
            dice += (int)(collectionSelectChance * 100f); // actually 33.33%
            if (value <= dice) {
                selectedCollection = col;
                break;
            }
        }

        return selectedCollection;
    }

    /// <summary>
    /// With first-clear weights 60, 30, 10 the thresholds are 6000, 9000 and 10000, so a roll of
    /// 8000 gives a count of 2. Daily tables of all zeros would return 0, but daily picks never
    /// call this.
    /// </summary>
    private int PickCollectableCount() {
        int value = Picker.Next(0, 10000);
        int count = 0;
        int dice = 0;
        for (int i = 0; i < collectableCountChances.Length; i++) {
            dice += (collectableCountChances[i] * 100);
            if (value <= dice) {
                count = i + 1;
                break;
            }
        }

        return count;
    }

    #endregion
}
