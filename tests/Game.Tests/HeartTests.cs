using System;
using System.Linq;
using System.Threading;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>J15: hearts are spent, regenerate over time up to the cap and run unlimited for a time;
/// HeartPopup has no video and refills for coins.</summary>
public class HeartTests : GameTest
{
    static bool Collider(string child)
    {
        return Scene.CurrentPopup().transform.Find(child).GetComponent<BoxCollider>().enabled;
    }

    [Fact]
    public void HeartPopupFromALevelRefillsForCoinsAndFromTheBarSendsAShortPlayerToTheStore()
    {
        Boot();
        CoinManager.Add(100, "game");
        Scene.ChangeTo("PlayScene", new object[] { 1, 0 });
        Host.Wait(2);
        HeartManager.UseHeart(5);
        Host.Wait(1);

        // Out of hearts, a level's pause menu asks for one to restart.
        Host.Click("OnClickPause");
        Host.Click("OnClickRestart");
        Assert.Contains("MenuOverlay/heartRoot/heartCount [num_heart_0]", Host.Screen());
        Assert.Contains("MenuOverlay/heartRoot/heartTimeText \"24:59\"", Host.Screen());
        Assert.Contains("HeartPopup/titleText \"No more Hearts!\"", Host.Screen());
        Assert.False(Host.Click("OnClickOne"));

        Assert.True(Collider("fullRefillPurchase"));
        Host.Click("OnClickRefill");
        Host.Wait(1);
        Assert.Equal(10, CoinManager.Amount());
        Assert.Contains("HeartPopup/heartCount [heart_b_5]", Host.Screen());
        Assert.Contains("MenuOverlay/heartRoot/heartTimeText \"FULL\"", Host.Screen());
        Assert.False(Collider("fullRefillPurchase"));
        Host.Click("OnClickClose");

        // The level left, for a heart: on the level list the bar's hearts send a player too short
        // of coins for a refill to the store.
        Host.Click("OnClickExit");
        Host.Click("OnClickYes");
        Host.Click("OnClickClose");
        Host.Click("MenuOverlayHandler", 0, "OnClickHeart");
        Assert.Contains("HeartPopup/titleText \"Get more Hearts\"", Host.Screen());
        Host.Click("OnClickRefill");
        Assert.Equal(new[] { "HeartPopup", "StorePopup" }, Scene.Popups.Select(p => p.name));
        Assert.Equal(10, CoinManager.Amount());
        Assert.Equal(4, HeartManager.GetHeartCount());
    }

    /// <summary>The app goes away for that long, its heart timer at elapsed seconds.</summary>
    static void Away(double seconds, int elapsed)
    {
        PlayerPrefs.SetString("BM_HEART_HEART_TIME", DateTime.Now.AddSeconds(-seconds).ToString("yyyy/MM/dd HH:mm:ss"));
        PlayerPrefs.SetInt("BM_HEART_HEART_ELAPSED", elapsed);
        PlayerPrefs.Save();
    }

    [Fact]
    public void HeartsRegenerateOverTimeAwayAndInPlayUpToTheCap()
    {
        Boot();
        HeartManager.UseHeart(4);
        EngineHost.Pause(true);

        // 3200 s away and 400 s saved: two hearts, 600 s towards the next.
        Away(3200, 400);
        Boot();
        Assert.Equal(3, HeartManager.GetHeartCount());
        Assert.InRange(HeartManager.GetRemainTime(), 898, 900);

        Away(0, 1498);
        Boot();
        Host.Wait(3);
        Assert.Equal(4, HeartManager.GetHeartCount());

        Away(10 * 3600, 0);
        Boot();
        Assert.Equal(5, HeartManager.GetHeartCount());
        Assert.Equal("FULL", HeartManager.GetRemainTimeString());
        Assert.Equal(5, Wallet.GetItemCount("heart"));
    }

    [Fact]
    public void AQuitSavesTheHeartTimeSoTheTimeAwayCountsOnce()
    {
        Boot();
        HeartManager.UseHeart(3);
        Away(1800, 0);
        for (int run = 0; run < 2; run++)
        {
            Boot();
            Assert.Equal(3, HeartManager.GetHeartCount());
            Scene.Escape();
            Host.Click("OnClickQuit");
            EngineHost.Quit();
        }
    }

    [Fact]
    public void UnlimitedHeartsOutliveARunThenRunOut()
    {
        Boot();
        HeartManager.UseHeart(2);
        HeartManager.ActivateUnlimitedHeart(3);
        EngineHost.Pause(true);

        Boot();
        Host.Click("OnClickPlay");
        Host.Wait(1);
        Assert.True(HeartManager.IsUnlimitedOn());
        Assert.Contains("MenuOverlay/heartRoot/heartCount [num_heart_unlimited]", Host.Screen());
        HeartManager.UseHeart(1);
        Assert.Equal(3, HeartManager.GetHeartCount());

        Thread.Sleep(3100);
        Host.Wait(3);
        Assert.False(HeartManager.IsUnlimitedOn());
        Assert.False(PlayerPrefs.HasKey("BM_HEART_UNLIMITED_END_TIME"));
        Assert.Contains("MenuOverlay/heartRoot/heartCount [num_heart_3]", Host.Screen());
        HeartManager.UseHeart(1);
        Assert.Equal(2, HeartManager.GetHeartCount());
    }
}
