/*
 * Runs a daily prize wheel with weighted rewards. OnClickSpinBtn calls StartSpin, which locks the
 * UI, picks a reward index and its angle, and runs CoSpin. CoSpin eases the wheel onto that angle
 * with extra full turns, flashes the lights, and calls GetReward. GetReward shows the receive
 * popup and grants the prize when that popup closes. After a normal spin the spin time is stored
 * in PlayerPrefs and one video-unlocked extra spin may be offered. After that extra spin the flag
 * is cleared and only the close button remains.
 */
using PriveLio;
using PriveLio.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using PriveLio.Context;
using UnityEngine;

public class DailySpinPopupHandler : MonoBehaviour, IPopupWnd
{
    [SerializeField] private Camera cam = null;

    [SerializeField] private GameObject curtain = null;

    [SerializeField] private GameObject blocker = null;

    [SerializeField] private GameObject closeBtn = null;

    [SerializeField] private Transform wheelRoot = null;

    [SerializeField] private GameObject spinBtn = null;

    [SerializeField] private GameObject adSpinBtn = null;

    [SerializeField] private GameObject spinCloseBtn = null;

    [SerializeField] private tk2dSprite[] lights = null;

    /// <summary>
    /// alreadySpinned blocks a second spin or video request until the current spin or video
    /// callback finishes.
    /// </summary>
    private bool alreadySpinned = false;
    /// <summary>
    /// isSpinPlaying is true while the wheel turns; it stops CoSpin from running twice, keeps
    /// escape and close disabled, and keeps the light coroutine looping.
    /// </summary>
    private bool isSpinPlaying = false;

    private int rewardIndex = -1;
    private float spinAngle = 0f;
    /// <summary>
    /// INIT_ANGLE is the wheel's rest rotation; StartSpin subtracts it from the target so that
    /// index 0 lines up with this rest pose.
    /// </summary>
    private float INIT_ANGLE = -22.5f;

    /// <summary>
    /// MIN_CYCLE and MAX_CYCLE bound the extra full turns, MIN_TIME and MAX_TIME bound the spin
    /// duration in seconds, FRICTION is the easing exponent, and SPEED_UP_TIME is the acceleration
    /// phase in seconds.
    /// </summary>
    private float MIN_CYCLE = 2f;
    private float MAX_CYCLE = 4f;
    private float MIN_TIME = 3f;
    private float MAX_TIME = 4f;
    private float FRICTION = 5f;
    private float SPEED_UP_TIME = 0.2f;
    /// <summary>
    /// REWARD_COUNT, rewardList and chances must all have the same 8 entries, and each wheel
    /// segment spans 360 / 8 = 45 degrees.
    /// </summary>
    private int REWARD_COUNT = 8;

    private List<KeyValuePair<DailyRewardItem.RewardType, int>> rewardList = new List<KeyValuePair<DailyRewardItem.RewardType, int>>()
    {
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.COIN, 5),
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.HINT, 1),
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.COIN, 10),
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.SHUFFLE, 1),
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.COIN, 15),
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.TIMER, 1),
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.COIN, 20),
        new KeyValuePair<DailyRewardItem.RewardType, int>(DailyRewardItem.RewardType.BOMB, 1)
    };

    /// <summary>
    /// The chances are percentages per rewardList index and sum to 100; PickReward scales them to a
    /// 0–10000 range.
    /// </summary>
    private float[] chances = new float[]
    {
        25, 20, 10, 5, 20, 5, 5, 10
    };

    /// <summary>
    /// SPIN_KEY receives the date of the last normal spin and is emptied after a video spin is
    /// earned; SPIN_AD_KEY is 1 while a video-earned spin is pending.
    /// </summary>
    private string SPIN_KEY = "MFJ_DAILY_SPIN";
    private string SPIN_AD_KEY = "MFJ_DAILY_AD_SPIN";

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        alreadySpinned = false;
        isSpinPlaying = false;
        
        // Every opening puts the wheel back at rest and offers the normal spin button.
        ResetSpin();
        SetUI(true);
    }

    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");
    }

    private void ResetLights()
    {
        for (int i = 0; i < lights.Length; ++i)
            lights[i].SetSprite("wheel_light_off");
    }

    private void ResetSpin()
    {
        ResetLights();
        blocker.SetActive(false);
        closeBtn.SetActive(true);
        wheelRoot.rotation = Quaternion.Euler(0f, 0f, INIT_ANGLE);
    }

    /// <summary>
    /// At most one spin button is visible: the video one when isRewardSpin is set, otherwise the
    /// normal one; spinCloseBtn appears only when no spin is available.
    /// </summary>
    private void SetUI(bool isAvailable, bool isRewardSpin = false)
    {
        if (isRewardSpin)
        {
            spinBtn.SetActive(false);
            adSpinBtn.SetActive(isAvailable);
        }
        else
        {
            adSpinBtn.SetActive(false);
            spinBtn.SetActive(isAvailable);
        }

        // "Show" is logged whenever a spin button is offered, including the normal one, and
        // "RequestFail" only when a video spin cannot be offered.
        if (isAvailable)
        {
            DWATTHelper.logEvent("RewardAds", new object[] { "DailySpinPopup", "Show" });
        }
        else if (isRewardSpin)
        {
            DWATTHelper.logEvent("RewardAds", new object[] { "DailySpinPopup", "RequestFail" });
        }

        spinCloseBtn.SetActive(!isAvailable);
    }
    
    private void OnEscape()
    {
        if (true == Scene.IsPopupShowing)
            return;

        if (isSpinPlaying)
            return;

        Scene.ClosePopup("DailySpinPopup", null);
    }

    private void OnClickClose(tk2dUIItem item)
    {
        // Handlers return while the tk2dUIItem still reports itself pressed.
        if (item.IsPressed)
            return;

        if (true == Scene.IsPopupShowing)
            return;

        if (isSpinPlaying)
            return;

        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("DailySpinPopup", null);
    }

    private void OnClickAdSpinBtn(tk2dUIItem item)
    {
        if (item.IsPressed)
            return;

        if (true == Scene.IsPopupShowing)
            return;

        if (alreadySpinned)
            return;

        alreadySpinned = true;

        BMSoundHelper.Play("button_common");

        DWATTHelper.logEvent("RewardAds", new object[] { "DailySpinPopup", "Click" });

        AdManager.ShowVideo("dailySpin", (success) =>
        {
            AdManager.SkipInterstitial(30f);
            if(success)
            {
                DWATTHelper.logEvent("RewardAds", new object[] { "DailySpinPopup", "Receive" });

                // A finished video clears the stored spin date, marks the pending extra spin, and
                // brings back the normal spin button; a failed video leaves only the close button.
                PlayerPrefs.SetString(SPIN_KEY, string.Empty);
                PlayerPrefs.SetInt(SPIN_AD_KEY, 1);
                PlayerPrefs.Save();
                ResetSpin();
                SetUI(true);
            }
            else
            {
                DWATTHelper.logEvent("RewardAds", new object[] { "DailySpinPopup", "Fail" });

                SetUI(false);
            }

            // The lock is released in both cases so the next button press is accepted.
            alreadySpinned = false;
        });
    }

    private void OnClickSpinBtn(tk2dUIItem item)
    {
        if (item.IsPressed)
            return;

        if (true == Scene.IsPopupShowing)
            return;

        if (alreadySpinned)
            return;

        alreadySpinned = true;
        BMSoundHelper.Play("button_common");
        StartSpin(() =>
        {
            alreadySpinned = false;
            // Only the calendar day is kept, written with the time set to 00:00:00.
            PlayerPrefs.SetString(SPIN_KEY, DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd 00:00:00"));
            PlayerPrefs.Save();

            // The first normal spin offers the video spin if a video is ready; a spin that was
            // itself earned by video resets the flag and ends with only the close button.
            if (PlayerPrefs.GetInt(SPIN_AD_KEY, 0) == 0)
            {
                bool hasAd = AdManager.IsPossibleToShowVideo();
                SetUI(hasAd, true);
            }
            else
            {
                PlayerPrefs.SetInt(SPIN_AD_KEY, 0);
                PlayerPrefs.Save();
                SetUI(false);
            }
        });
    }

    private void StartSpin(Action callback = null)
    {
        SetUI(false);
        blocker.SetActive(true);
        closeBtn.SetActive(false);

        // For example, index 3 with a jitter of +4 gives 3 * 45 + 4 = 139, and subtracting
        // INIT_ANGLE makes the target 161.5.
        GetRandomAngle(out rewardIndex, out spinAngle);
        spinAngle -= INIT_ANGLE;

        StartCoroutine(CoSpin(rewardIndex, spinAngle, () =>
        {
            blocker.SetActive(false);
            closeBtn.SetActive(true);
            if (callback != null)
                callback.Invoke();
        }));
    }

    private IEnumerator CoSpin(int rewardIndex, float totalAngle, Action callback = null)
    {
        if (isSpinPlaying)
            yield break;

        isSpinPlaying = true;

        float initialAngle = 0f;
        // Angles are tracked as positive clockwise values, the negative of the wheel's z rotation;
        // from the rest pose z is 337.5, so initialAngle is -337.5.
        initialAngle = -wheelRoot.rotation.eulerAngles.z;
        // DeltaAngle gives the shortest signed difference, and the wrap makes the turn always
        // forward: from -337.5 to a target of 112.5 the difference is 90.
        float totalRotation = Mathf.DeltaAngle(initialAngle, totalAngle);
        if (totalRotation < 0)
            totalRotation += 360f;

        float numCycles = UnityEngine.Random.Range(MIN_CYCLE, MAX_CYCLE);
        // Because the cycle count is rounded up, 2 to 4 whole extra turns are added, so the
        // remainder, and with it the landing angle, stays the same.
        totalRotation += Mathf.CeilToInt(numCycles) * 360;

        float totalTime = UnityEngine.Random.Range(MIN_TIME, MAX_TIME);
        float initialTime = Time.time;

        // 처음 SPEED_UP_TIME 만큼은 점점 속도가 올라갔다 유지했다 점점 감속하는 방식이고,
        // 나머지 부분은 한 번 감속을 시작하면 더 빨라지지 않는다.
        float centerTime = SPEED_UP_TIME;

        BMSoundHelper.Play("daily_spin");
        StartCoroutine(CoPlayLights());

        while (true)
        {
            bool finished = false;

            // 각도를 업데이트 하고 회전이 끝났는지를 판단한다.
            finished = UpdateRotation(initialAngle, totalRotation, initialTime, totalTime, centerTime);

            if (finished)
                break;

            yield return null;

            // If isSpinPlaying is cleared while the coroutine waits, it stops without granting a
            // reward or calling back.
            if (!isSpinPlaying)
                yield break;
        }

        // The reward popup is requested before isSpinPlaying is cleared; the light coroutine then
        // sees the flag on its next 0.2-second check and resets the lights.
        GetReward();
        isSpinPlaying = false;
        if (callback != null)
            callback.Invoke();
    }

    private IEnumerator CoPlayLights()
    {
        bool lightSwitch = false;
        // Every 0.2 seconds even and odd lights swap on and off states, so neighbouring lights
        // alternate.
        while (isSpinPlaying)
        {
            yield return new WaitForSeconds(0.2f);
            for (int i = 0; i < lights.Length; ++i)
            {
                if (i % 2 == 0)
                {
                    string name = lightSwitch ? "wheel_light_on" : "wheel_light_off";
                    lights[i].SetSprite(name);
                }
                else
                {
                    string name = lightSwitch ? "wheel_light_off" : "wheel_light_on";
                    lights[i].SetSprite(name);
                }
            }

            lightSwitch = !lightSwitch;
        }

        ResetLights();
    }

    private void GetRandomAngle(out int elementIdx, out float angle)
    {
        elementIdx = PickReward();
        angle = 0f;
        // The division is done in integers: 360 / 8 = 45 degrees per segment.
        float elementGap = 360 / REWARD_COUNT;

        for (int i = 0; i < elementIdx; ++i)
        {
            angle += elementGap;
        }

        // The integer Random.Range returns -10 to 9, which keeps the pointer inside the 45-degree
        // segment around its centre.
        angle += UnityEngine.Random.Range(-10, 10);
    }

    private int PickReward()
    {
        System.Random random = new System.Random();
        int rewardIndex = 0;
        // pick is compared against running totals 2500, 4500, 5500 and so on; pick 3000 first fits
        // under 4500 and selects index 1, and index 0 is the fallback.
        int pick = random.Next(0, 10000);
        int totalDrawRange = 0;

        for (int i = 0; i < chances.Length; ++i)
        {
            totalDrawRange += (int)(chances[i] * 100);
            if (pick <= totalDrawRange)
            {
                rewardIndex = i;
                break;
            }
        }

        return rewardIndex;
    }

    private bool UpdateRotation(float initialAngle, float totalRotation, float initialTime, float totalTime, float speedUpTime)
    {
        float currTime = Time.time - initialTime;

        // elapsedNormalized is the fraction of totalTime that has passed, clamped to 0–1.
        float elapsedNormalized = Mathf.Clamp01(currTime / totalTime);
        // centerPoint is the acceleration phase as a fraction of the run: 0.2 seconds of a
        // 4-second spin gives 0.05.
        float centerPoint = speedUpTime / totalTime;

        if (elapsedNormalized < centerPoint)
        {
            float factorNormalized = elapsedNormalized / centerPoint;
            // During acceleration the progress follows f^5 scaled into 0–centerPoint, so the wheel
            // starts slowly.
            elapsedNormalized = Mathf.Pow(factorNormalized, FRICTION) * centerPoint;
        }
        else
        {
            float frictionPeriod = 1f - centerPoint;
            float factorNormalized = (elapsedNormalized - centerPoint) / frictionPeriod;
            // After that the progress follows 1-(1-f)^5 mapped onto centerPoint–1; at 2 of 4
            // seconds f ≈ 0.474, giving about 0.96 of the rotation already done.
            elapsedNormalized = 1f - Mathf.Pow(1f - factorNormalized, FRICTION);
            elapsedNormalized = elapsedNormalized * frictionPeriod + centerPoint;
        }

        float currAngle = initialAngle + elapsedNormalized * totalRotation;

        // Within half a degree of the target the angle is snapped there and the spin is treated as
        // finished, which ends the easing tail.
        if (Mathf.Abs(currAngle - (initialAngle + totalRotation)) < 0.5f)
        {
            currAngle = initialAngle + totalRotation;
            elapsedNormalized = 1f;
        }

        // The clockwise angle is negated for the z rotation.
        wheelRoot.rotation = Quaternion.Euler(0f, 0f, -currAngle);

        return elapsedNormalized >= 1f;
    }

    private void GetReward()
    {
        if (rewardIndex == -1)
            return;

        KeyValuePair<DailyRewardItem.RewardType, int> reward = rewardList[rewardIndex];

        // The prize is only added to coins or the Wallet in the close callback of the receive
        // popup, which closes itself after its animation.
        Scene.ShowPopup("DailyRewardReceivePopup", new object[] { reward.Key, reward.Value }, (obj) =>
        {
            switch (reward.Key)
            {
                case DailyRewardItem.RewardType.COIN:
                    CoinManager.Add(reward.Value, "game");
                    break;
                case DailyRewardItem.RewardType.HINT:
                    Wallet.Gain("hint", reward.Value);
                    Wallet.Save();
                    break;
                case DailyRewardItem.RewardType.SHUFFLE:
                    Wallet.Gain("shuffle", reward.Value);
                    Wallet.Save();
                    break;
                case DailyRewardItem.RewardType.BOMB:
                    Wallet.Gain("bomb", reward.Value);
                    Wallet.Save();
                    break;
                case DailyRewardItem.RewardType.TIMER:
                    Wallet.Gain("timer", reward.Value);
                    Wallet.Save();
                    break;
            }
        });
    }

    /// <summary>
    /// ActivateBtn makes the object active if needed, toggles its collider, and sets the root and
    /// its direct children to alpha 1 or 0.4.
    /// </summary>
    private void ActivateBtn(GameObject go, bool activate)
    {
        if (!go.activeSelf)
            go.SetActive(true);

        go.GetComponent<BoxCollider>().enabled = activate;

        float alpha = activate ? 1f : 0.4f;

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
    /// The Color "color" property is read and written by name, with only its alpha replaced.
    /// </summary>
    private void ChangeObjectAlpha(object target, float targetAlpha)
    {
        var color = target.GetPropValue<Color>("color");
        color.a = targetAlpha;

        target.SetPropValue<Color>("color", color);
    }
}
