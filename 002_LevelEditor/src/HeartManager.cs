/*
 * Heart counts live in the Wallet's "heart" item. This class keeps only the refill progress in
 * seconds and the unlimited end time. Initialize restores both from PlayerPrefs and starts a
 * coroutine that runs each second while ACTIVATED: it advances progress toward the next heart and
 * raises onHeartTimeElapsed for the UI. Unlimited mode is judged by comparing a wall-clock end
 * time with now, and a second coroutine counts it down and clears its saved key at expiry. Pausing
 * saves state, and resuming turns the time spent away into hearts.
 */
using PriveLio;
using PriveLio.Diagnostics;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton that refills hearts one per HEART_EARN_TIME seconds up to MaxHeartCount, spends them,
/// and tracks an unlimited period; the timer state is written to PlayerPrefs on pause and on quit so
/// time spent away still counts.
/// </summary>
public class HeartManager : SingletonMonoBehaviour<HeartManager>
{
    /// <summary>
    /// Only ACTIVATED lets CoHeartTimer advance progress and lets DecreaseHeart spend hearts.
    /// </summary>
    private enum State
    {
        ACTIVATED, PAUSE, DEACTIVATED
    }

    private State state;
    /// <summary>
    /// Seconds counted toward the next heart. It is reset to 0 when a heart is earned, and rebuilt
    /// from a save as the remainder of total seconds over HEART_EARN_TIME.
    /// </summary>
    private float elapsedTime;

    /// <summary>
    /// 1500 seconds is 25 minutes, so the minutes:seconds format in GetRemainTimeString can show
    /// it.
    /// </summary>
    private const float HEART_EARN_TIME = 1500;
    private const int MAX_HEART_COUNT = 5;

    /// <summary>
    /// Left at its default DateTime.MinValue until set, which makes RemainUnlimitedTime 0, so
    /// unlimited mode is off.
    /// </summary>
    private DateTime unlimitedEndTime;

    /// <summary>
    /// Prefix for the three PlayerPrefs keys: HEART_ELAPSED, HEART_TIME and UNLIMITED_END_TIME.
    /// </summary>
    private string PREFIX = "BM_HEART_";

    /// <summary>
    /// Raised every second by each running timer coroutine. While unlimited is active both
    /// coroutines run, so a handler can be called twice in one second.
    /// </summary>
    public static Action onHeartTimeElapsed;

    #region Properties
    /// <summary>
    /// Owning any "maxheart" item raises the cap from 5 to 6.
    /// </summary>
    public int MaxHeartCount
    {
        get
        {
            int maxHeartCount = MAX_HEART_COUNT;
            if (Wallet.GetItemCount("maxheart") > 0)
                maxHeartCount = 6;
            return maxHeartCount;
        }
    }

    /// <summary>
    /// Clamps the wallet count to 0..MaxHeartCount. For example, a wallet holding 8 with a cap of 5
    /// reads 5, and a negative count asserts and reads 0.
    /// </summary>
    public int HeartCount
    {
        get
        {
            int count = Wallet.GetItemCount("heart");
            if (count >= MaxHeartCount)
                count = MaxHeartCount;

            if (count < 0)
            {
                Debugger.Assert(false, "HeartManager.HeartCount - heart < 0");
                count = 0;
            }
            return count;
        }
    }

    /// <summary>
    /// Seconds until the next heart; for example, 1200 elapsed gives 300.
    /// </summary>
    public float RemainTime
    {
        get { return HEART_EARN_TIME - elapsedTime; }
    }

    private float RemainUnlimitedTime
    {
        get
        {
            // A past end time, including the unset MinValue, gives a non-positive span and returns
            // 0.
            TimeSpan remainTimeSpan = unlimitedEndTime - DateTime.Now;
            if (remainTimeSpan.TotalSeconds > 0)
                return (float)remainTimeSpan.TotalSeconds;
            return 0;
        }
    }

    /// <summary>
    /// Fraction of the current heart earned, 0 to 1; for example, 750 s gives 0.5.
    /// </summary>
    public float HeartProgress
    {
        get { return elapsedTime / HEART_EARN_TIME; }
    }

    public bool IsHeartFull
    {
        get
        {
            // Unlimited counts as full, so IncreaseHeart also returns early, and hearts earned or
            // gained during unlimited are not added.
            if (IsUnlimitedActivated())
                return true;

            return (HeartCount == MaxHeartCount);
        }
    }

    #endregion

    /// <summary>
    /// State stays DEACTIVATED until CoHeartTimer's first step sets ACTIVATED. Saved values,
    /// including the unlimited period, load only once a HEART_TIME stamp exists.
    /// </summary>
    public void InitializeInternal()
    {
        state = State.DEACTIVATED;

        if (HasSavedValue())
        {
            SetHeartTimeFromSave();
            SetUnlimitedFromSave();
        }

        StartCoroutine(CoHeartTimer());
    }

    /// <summary>
    /// Resuming adds the time spent away using the HEART_TIME stamp written when the pause began.
    /// The unlimited end time is a wall-clock value still in memory, so it is not reloaded.
    /// </summary>
    void OnApplicationPause(bool isPaused)
    {
        if (isPaused)
        {
            SaveCurrentValues();
        }
        else
        {
            state = State.ACTIVATED;
            if (HasSavedValue())
            {
                SetHeartTimeFromSave();
            }
        }
    }

	void OnApplicationQuit()
	{
		SaveCurrentValues();
	}

    private void SaveCurrentValues()
    {
        // Elapsed seconds are truncated to whole seconds. The timestamp format is read back by
        // DateTime.TryParse in SetHeartTimeFromSave.
        PlayerPrefs.SetInt(PREFIX + "HEART_ELAPSED", (int)elapsedTime);
        PlayerPrefs.SetString(PREFIX + "HEART_TIME", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));

        // The key is kept only while a period is running, so a later load finds none after expiry.
        if (IsUnlimitedActivated())
            PlayerPrefs.SetString(PREFIX + "UNLIMITED_END_TIME", unlimitedEndTime.ToString("yyyy/MM/dd HH:mm:ss"));
        else
            PlayerPrefs.DeleteKey(PREFIX + "UNLIMITED_END_TIME");

        PlayerPrefs.Save();
    }

    #region Public Static Methods

    // MUST call when the game is started.
    public static void Initialize()
    {
        Instance.InitializeInternal();
    }

    public static void GainHeart(int amount)
    {
        Instance.IncreaseHeart(amount);
    }

    public static void UseHeart(int amount)
    {
        Instance.DecreaseHeart(amount);
    }

    public static int GetHeartCount()
    {
        return Instance.HeartCount;
    }

    public static float GetRemainTime()
    {
        return Instance.RemainTime;
    }

    public static bool IsHeartMaximum()
    {
        return Instance.IsHeartFull;
    }

    /// <summary>
    /// In unlimited mode, days fold into hours: 1 day 2 h 3 min 4 s gives "26:03:04". Otherwise
    /// full shows "FULL", and 300 s left shows "05:00".
    /// </summary>
    public static string GetRemainTimeString()
    {
        if (Instance.IsUnlimitedActivated())
        {
            TimeSpan ts = TimeSpan.FromSeconds(Instance.RemainUnlimitedTime);
            return string.Format(
            "{0:00}:{1:00}:{2:00}", ts.Days * 24 + ts.Hours, ts.Minutes, ts.Seconds);
        }
        else if (Instance.IsHeartFull)
        {
            return "FULL";
        }
        else
        {
            TimeSpan ts = TimeSpan.FromSeconds(Instance.RemainTime);
            return string.Format(
                "{0:00}:{1:00}", ts.Minutes, ts.Seconds);
        }
    }

    public static bool IsUnlimitedOn()
    {
        return Instance.IsUnlimitedActivated();
    }

    public static float GetRemainUnlimitedTime()
    {
        if (!Instance.IsUnlimitedActivated())
            return 0;

        return Instance.RemainUnlimitedTime;
    }

    public static bool HasRemainHeart()
    {
        if (Instance.IsUnlimitedActivated())
            return true;

        return Instance.HeartCount > 0;
    }

    public static float GetExpectedHeartFullTime()
    {
        return Instance.ExpectedHeartFullTime();
    }

    public static void ActivateUnlimitedHeart(float time)
    {
        Instance.ActivateUnlimited(time);
    }
    #endregion

    /// <summary>
    /// An active period is extended from its current end, so 600 s left plus 3600 gives 4200 s;
    /// otherwise the period counts from now. The old countdown is stopped and restarted with the
    /// new remaining seconds. Both calls use the string form, which Unity needs in order to stop a
    /// coroutine started by name.
    /// </summary>
    public void ActivateUnlimited(float time)
    {
        StopCoroutine("CoUnlimitedTimer");

        if (IsUnlimitedActivated())
            unlimitedEndTime = unlimitedEndTime.AddSeconds(time);
        else
            unlimitedEndTime = DateTime.Now.AddSeconds(time);

        StartCoroutine("CoUnlimitedTimer", RemainUnlimitedTime);
    }

    /// <summary>
    /// unlimitedEndTime is not reset. When CoUnlimitedTimer calls this, the end time has already
    /// passed, so IsUnlimitedActivated reads false.
    /// </summary>
    public void DeactivateUnlimited()
    {
        StopCoroutine("CoUnlimitedTimer");
        PlayerPrefs.DeleteKey(PREFIX + "UNLIMITED_END_TIME");
        PlayerPrefs.Save();
    }

    public bool IsUnlimitedActivated()
    {
        return RemainUnlimitedTime > 0;
    }

    public float ExpectedHeartFullTime()
    {
        // Example: 3 of 5 hearts with 300 s remaining on the heart in progress gives 300 + 1500 =
        // 1800 s; full hearts need none.
        int needHearts = MaxHeartCount - HeartCount;
        if (needHearts <= 0)
            return 0;
        // (needHearts - 1) full cycles plus what is left of the heart in progress.
        float needTime = (needHearts - 1) * HEART_EARN_TIME;
        return needTime + RemainTime;
    }

    /// <summary>
    /// Progress advances only below the cap, so it freezes while full. At 1500 a heart is added and
    /// progress restarts at 0. Listeners are told every second even when nothing changed.
    /// </summary>
    IEnumerator CoHeartTimer()
    {
        state = State.ACTIVATED;
        while (true)
        {
            // heart timer
            yield return new WaitForSeconds(1);
                      
            // Skipping still waits a second, because the yield sits at the top of the loop.
            if (state != State.ACTIVATED)
                continue;

            if (HeartCount < MaxHeartCount)
            {
                elapsedTime++;
                if (elapsedTime >= HEART_EARN_TIME)
                {
                    IncreaseHeart(1);
                    elapsedTime = 0;
                }
            }

            if (onHeartTimeElapsed != null)
                onHeartTimeElapsed();
        }
    }

    /// <summary>
    /// Counts down a local copy of the seconds instead of rereading unlimitedEndTime. Listeners get
    /// a tick before the expiry check, so the last display update happens before the period is
    /// cleared.
    /// </summary>
    IEnumerator CoUnlimitedTimer(float time)
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            time--;

            if (onHeartTimeElapsed != null)
                onHeartTimeElapsed();

            if (time <= 0)
            {
                DeactivateUnlimited();
                break;
            }
        }
    }

    /// <summary>
    /// The gain is clamped so the wallet reaches the cap at most: 4 of 5 plus 3 gains 1.
    /// </summary>
    private void IncreaseHeart(int amount)
    {
        if (IsHeartFull)
            return;

        if (HeartCount + amount >= MaxHeartCount)
            Wallet.Gain("heart", MaxHeartCount - HeartCount);
        else
            Wallet.Gain("heart", amount);

        Wallet.Save();
    }

    private void DecreaseHeart(int amount)
    {
        // Spending needs a running timer, at least one heart, and unlimited off; otherwise the
        // call does nothing.
        if (state != State.ACTIVATED)
            return;

        if (HeartCount <= 0)
            return;

        if (IsUnlimitedActivated())
            return;

        Wallet.Use("heart", amount);

        Wallet.Save();
    }

    /// <summary>
    /// Example: 1000 s saved and 2600 s away make 3600 in total, which gives 2 hearts and 600 s of
    /// progress. Hearts beyond the cap are dropped by IncreaseHeart, but the remainder is still
    /// kept.
    /// </summary>
    private void SetHeartTimeFromSave()
    {
        string savedTimeString = PlayerPrefs.GetString(PREFIX + "HEART_TIME", string.Empty);
        DateTime savedTime;
        if (DateTime.TryParse(savedTimeString, out savedTime))
        {
            TimeSpan gap = DateTime.Now - savedTime;
            // A clock set back gives no time away rather than a negative one.
            if (gap < TimeSpan.Zero)
                gap = TimeSpan.Zero;
            int savedElapsed = PlayerPrefs.GetInt(PREFIX + "HEART_ELAPSED", 0);

            int newHeartCount = ((int)gap.TotalSeconds + savedElapsed) / (int)HEART_EARN_TIME;
            IncreaseHeart(newHeartCount);

            elapsedTime = ((int)gap.TotalSeconds + savedElapsed) % (int)HEART_EARN_TIME;
        }
    }

    private void SetUnlimitedFromSave()
    {
        string savedString = PlayerPrefs.GetString(PREFIX + "UNLIMITED_END_TIME", string.Empty);

        // An empty string is skipped. A failed parse sets unlimitedEndTime to MinValue, which
        // reads as off. The countdown restarts only if the end time is still ahead.
        if (savedString != string.Empty
            && DateTime.TryParse(savedString,out unlimitedEndTime))
        {
            float time = RemainUnlimitedTime;
            if (time > 0)
                StartCoroutine("CoUnlimitedTimer", RemainUnlimitedTime);
        }
    }

    /// <summary>
    /// Every SaveCurrentValues call writes HEART_TIME, so its presence marks that a save happened.
    /// </summary>
    private bool HasSavedValue()
    {
        return PlayerPrefs.HasKey(PREFIX + "HEART_TIME");
    }
}
