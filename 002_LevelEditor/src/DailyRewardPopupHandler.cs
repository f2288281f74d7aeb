/*
 * Shows the daily login reward calendar and grants today's reward once per opening. The day index
 * is the number of whole days since install. Earlier days are shown as claimed or missed from the
 * saved received flags, and today and later days are shown as not yet reached. Claiming grants the
 * reward directly. Doubling first plays a rewarded video, and GetDayReward runs with or without
 * success. GetDayReward grants the reward, stores the flag, saves, and closes the popup with the
 * reward type and the final amount.
 */
using PriveLio;
using PriveLio.Diagnostics;
using System;
using System.Linq;
using PriveLio.Context;
using UnityEngine;

public class DailyRewardPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam = null;

    [SerializeField] private GameObject curtain = null;

    [SerializeField] private tk2dBaseSprite todayReward = null;

    [SerializeField] private tk2dTextMesh todayAmount = null;

    [SerializeField] private GameObject doubleBtn = null;

    [SerializeField] private DailyRewardItem[] days = null;

    /// <summary>
    /// isClaimed is reset on each opening and blocks a second claim or a second video request.
    /// </summary>
    private bool isClaimed = false;
    private int todayIndex = -1;

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        BMSoundHelper.Play("popup_daily");
        isClaimed = false;

        // todayIndex must be computed before SetDailyRewardItemState, which compares every item
        // against it.
        todayIndex = GetDailyRewardIndex();
        SetDailyRewardItemState();

        bool hasAd = AdManager.IsPossibleToShowVideo();
        ActivateDoubleBtn(doubleBtn, hasAd);

        // "RequestFail" is logged only when no video is ready, while "Show" is logged on every
        // opening.
        if (false == hasAd)
        {
            DWATTHelper.logEvent("RewardAds", new object[] { "DailyRewardPopup", "RequestFail" });
        }

        DWATTHelper.logEvent("RewardAds", new object[] { "DailyRewardPopup", "Show" });
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void SetDailyRewardItemState()
    {
        // Past days are decided by the saved flag at array position i, while the comparison uses
        // each item's own Index field; today and later days always show NOT_YET.
        bool[] dailyRewardReceived = DataContainer<Data.Root>.Data.gameData.record.dailyRewardReceived;

        for (int i = 0; i < days.Length; ++i)
        {
            DailyRewardItem dailyItem = days[i];

            if (dailyItem.Index < todayIndex)
            {
                if (dailyRewardReceived[i])
                    dailyItem.SetClaimState(DailyRewardItem.State.CLAIMED);
                else
                    dailyItem.SetClaimState(DailyRewardItem.State.NOT_CLAIMED);
            }
            else
            {
                dailyItem.SetClaimState(DailyRewardItem.State.NOT_YET);
            }
        }

        // todayIndex indexes days directly, so this needs the install age in days to be below
        // days.Length.
        todayReward.SetSprite(days[todayIndex].ImageName);
        todayAmount.text = "x" + days[todayIndex].Amount;
    }

    private void OnClickClaim()
    {
        if (true == Scene.IsPopupShowing)
            return;

        if (isClaimed)
            return;

        isClaimed = true;

        // A plain claim grants the base amount and passes the closing callback to GetDayReward.
        GetDayReward(todayIndex, false, (type, amount) =>
        {
            object obj = new object[] { type, amount };
            Scene.ClosePopup("DailyRewardPopup", obj);
        });
    }

    private void OnClickDouble()
    {
        if (true == Scene.IsPopupShowing)
            return;

        if (isClaimed)
            return;

        // The flag is set before the video starts so repeated taps cannot request a second video.
        isClaimed = true;

        DWATTHelper.logEvent("RewardAds", new object[] { "DailyRewardPopup", "Click" });

        AdManager.ShowVideo("videoReward", (success) =>
        {
            AdManager.SkipInterstitial(30f);
            // The reward is granted whether or not the video finished; success only doubles it.
            GetDayReward(todayIndex, success, (type, amount) =>
            {
                object obj = new object[] { type, amount };
                Scene.ClosePopup("DailyRewardPopup", obj);
            });

            if (true == success)
            {
                DWATTHelper.logEvent("RewardAds", new object[] { "DailyRewardPopup", "Receive" });
            }
            else
            {
                DWATTHelper.logEvent("RewardAds", new object[] { "DailyRewardPopup", "Fail" });
            }
        });
    }

    /// <summary>
    /// Grants the reward, marks the day received and saves before calling back.
    /// </summary>
    private void GetDayReward(int todayIndex, bool isDouble = false, Action<DailyRewardItem.RewardType, int> callback = null)
    {
        // For example, a COIN day with Amount 5 grants 10 when doubled and 5 otherwise.
        int multiply = isDouble ? 2 : 1;

        DailyRewardItem reward = days[todayIndex];
        DailyRewardItem.RewardType type = reward.Type;
        int amount = reward.Amount * multiply;

        switch (type)
        {
            // Coins go through CoinManager, and each item type is added to the Wallet under its
            // own key and saved right away.
            case DailyRewardItem.RewardType.COIN:
                CoinManager.Add(amount, "game");
                break;
            case DailyRewardItem.RewardType.HINT:
                Wallet.Gain("hint", amount);
                Wallet.Save();
                break;
            case DailyRewardItem.RewardType.SHUFFLE:
                Wallet.Gain("shuffle", amount);
                Wallet.Save();
                break;
            case DailyRewardItem.RewardType.BOMB:
                Wallet.Gain("bomb", amount);
                Wallet.Save();
                break;
            case DailyRewardItem.RewardType.TIMER:
                Wallet.Gain("timer", amount);
                Wallet.Save();
                break;
        }

        // The day is marked received and the game data saved before the callback, so the opener
        // receives the amount after the multiplier as object[] { type, amount }.
        DataContainer<Data.Root>.Data.gameData.record.dailyRewardReceived[todayIndex] = true;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
        reward.SetClaimState(DailyRewardItem.State.CLAIMED);

        if (callback != null)
        {
            callback.Invoke(reward.Type, amount);
        }
    }

    private int GetDailyRewardIndex()
    {
        // TimeSpan.Days truncates; an install 3 days and 20 hours ago gives index 3.
        System.DateTime installed = BMPlatform.installed.ToLocalTime();
        System.TimeSpan diff = System.DateTime.Now.ToLocalTime() - installed;
        return diff.Days;
    }

    /// <summary>
    /// When no video is available the collider is disabled to block taps and the button is dimmed
    /// to 0.55 alpha; only the root and its direct children are recoloured.
    /// </summary>
    private void ActivateDoubleBtn(GameObject go, bool activate)
    {
        go.GetComponent<BoxCollider>().enabled = activate;

        float alpha = activate ? 1f : 0.55f;

        object colored = CommonFunc.FindColoredObject(go);
        if (null != colored)
            ChangeObjectAlpha(colored, alpha);

        foreach (Transform tr in go.transform)
        {
            colored = CommonFunc.FindColoredObject(tr.gameObject);
            if (null != colored)
                ChangeObjectAlpha(colored, alpha);
        }
    }

    /// <summary>
    /// The colour is read and written by property name through GetPropValue and SetPropValue, so
    /// any component with a Color "color" property can be faded.
    /// </summary>
    private void ChangeObjectAlpha(object target, float targetAlpha)
    {
        var color = target.GetPropValue<Color>("color");
        color.a = targetAlpha;

        target.SetPropValue<Color>("color", color);
    }
}
