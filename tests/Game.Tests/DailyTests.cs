/*
 * Drives the daily features through the host as a player would: each test boots the game,
 * sometimes after placing the first-run time in PlayerPrefs, then changes the loaded data or saved
 * strings and clicks, waits and reads popups, screen lines and wallet counts. The helpers share
 * the loaded data through Root, and Month and Today pick the current month's pack and today's
 * level in it. Order matters throughout: prefs are written and saved before Boot so the game
 * starts from them, and edits to Root come before the scene that reads them is opened or reopened.
 * Boot can be called again in a test, and because GameTest keeps one prefs file per test, the
 * later boot sees what the earlier one saved.
 */
using System;
using System.Globalization;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>J18-J21: the login reward, the daily spin, the daily game and gift levels, then the date
/// rules they rest on: the day index, a new day, the month's pack and a day without content.</summary>
public class DailyTests : PlayTest
{
    /// <summary>Places the first run (BMPlatform.installed) that long ago; then the game boots.</summary>
    void BootInstalled(TimeSpan ago)
    {
        // The time is written as a round-trip UTC string, and Save puts it in this test's prefs
        // file before Boot starts the game from that file.
        PlayerPrefs.SetString("BM_INSTALLED", DateTime.UtcNow.Subtract(ago).ToString("o"));
        PlayerPrefs.Save();
        Boot();
    }

    /// <summary>
    /// The game's loaded data; setting a record on it changes the running game's state without
    /// going through any screen.
    /// </summary>
    static Data.Root Root { get { return DataContainer<Data.Root>.Data; } }

    static int Month { get { return DailyGameManager.GetCurrentDailyMonth(); } }

    /// <summary>
    /// Zero-based day of the month: on the 1st it is 0. It indexes pack.levels and the DayItem
    /// children, while dayText shows Today + 1.
    /// </summary>
    static int Today { get { return DateTime.Today.Day - 1; } }

    static GameObject Child(GameObject root, string name) { return root.transform.Find(name).gameObject; }

    /// <summary>Lets the board land, matches its pairs, and waits for the clear popup's stars.</summary>
    static void WinBoard()
    {
        Host.Wait(2);
        MatchWhilePlaying();
        Host.Wait(4);
    }

    /// <summary>
    /// The arrays compared against this list the earlier-opened popup first, as in DailySpinPopup
    /// followed by DailyRewardReceivePopup. Whole-array equality means any extra popup fails the
    /// assert.
    /// </summary>
    static string[] Popups() { return Scene.Popups.Select(p => p.name).ToArray(); }

    [Fact]
    public void J18_TheDaysLoginRewardIsClaimedOnTheFirstEntryToThePackageList()
    {
        Boot();
        Host.Click("OnClickPlay");

        Assert.Equal(new[] { "DailyRewardPopup" }, Popups());
        Assert.Contains("DailyRewardPopup/todayAmount \"x1\"", Host.Screen());
        // The double button's collider is off, so claim is the only way forward here.
        Assert.False(Child(Scene.CurrentPopup(), "doubleBtn").GetComponent<BoxCollider>().enabled);

        Host.Click("OnClickClaim");

        Assert.Equal(new[] { "DailyRewardReceivePopup" }, Popups());
        Assert.Contains("DailyRewardReceivePopup/amountText \"X1\"", Host.Screen());
        // The first login reward is one coin, credited as soon as it is claimed; the receive popup
        // then closes by itself within the 2 s wait.
        Assert.Equal(1, CoinManager.Amount());
        Host.Wait(2);
        Assert.Empty(Popups());

        // Claimed and saved: the next start of the same day offers nothing.
        Boot();
        Host.Click("OnClickPlay");
        Assert.Empty(Popups());
        Assert.Equal(1, CoinManager.Amount());
    }

    [Fact]
    public void J19_TheSpinLandsOnAPrizeCreditedOnceADay()
    {
        // From the 7th day on, the spin opens on the day's first entry instead of the login reward.
        BootInstalled(TimeSpan.FromDays(7));
        // Seven days since the first run puts the login day at 7.
        Host.Click("OnClickPlay");
        Assert.Equal(new[] { "DailySpinPopup" }, Popups());

        Host.Click("OnClickSpinBtn");
        // Polls up to 50 times 0.1 s, so at most 5 s, until the receive popup joins the spin
        // popup.
        for (int i = 0; i < 50 && Popups().Length == 1; i++) Host.Wait(0.1f);

        // The slot under the pointer, of 45 degrees each from the wheel's rest, is the prize shown.
        var prizes = new[] { "coin 5", "hint 1", "coin 10", "shuffle 1", "coin 15", "timer 1", "coin 20", "bomb 1" };
        var wheel = Child(Scene.Popups.First(), "wheelRoot").transform;
        // Example: with the wheel at z = 300, 360 - 300 = 60, and 60 / 45 = 1.33 truncates to slot
        // 1, "hint 1". With z = 0, 360 % 360 = 0 gives slot 0, "coin 5".
        var prize = prizes[(int)((360f - wheel.rotation.eulerAngles.z) % 360f / 45f)].Split(' ');
        Assert.Equal(new[] { "DailySpinPopup", "DailyRewardReceivePopup" }, Popups());
        Assert.Contains("DailyRewardReceivePopup/amountText \"X" + prize[1] + "\"", Host.Screen());
        // While the receive popup shows, the prize is not yet in the wallet; it arrives within the
        // 2 s wait below.
        Assert.Equal(0, Wallet.GetItemCount(prize[0]));
        Host.Wait(2);
        Assert.Equal(int.Parse(prize[1]), Wallet.GetItemCount(prize[0]));

        // No video for a second spin: only close is offered, and the button is gone for today.
        Assert.True(Child(Scene.CurrentPopup(), "spinCloseBtn").activeSelf);
        Assert.False(Child(Scene.CurrentPopup(), "adSpinBtn").activeSelf);
        Host.Click("OnClickClose");
        Assert.False(Child(Scene.CurrentScene(), "dailySpinButton").activeSelf);
        Boot();
        Host.Click("OnClickPlay");
        Assert.Empty(Popups());
        Assert.Equal(int.Parse(prize[1]), Wallet.GetItemCount(prize[0]));
    }

    [Fact]
    public void J20_TodaysDailyBoardIsPlayedFromTheCalendarAndTheMonthsRewardClaimed()
    {
        Boot();
        var pack = Root.dailyPacks[Month];
        // Clears nine of the first ten days while skipping today, so today's clear is the tenth.
        // Example: Today = 3 gives days 0-2 and 4-9. If Today is 10 or more, Take(9) keeps days
        // 0-8.
        foreach (var day in Enumerable.Range(0, 10).Where(d => d != Today).Take(9)) pack.levels[day].record.clearCount = 1;
        Host.Click("OnClickPlay");
        // The login reward popup opens on the first entry and must be claimed and closed before
        // the daily button can be clicked.
        Host.Click("OnClickClaim");
        Host.Wait(2);
        Host.Click("OnClickDaily");

        Assert.Equal("DailyScene", Scene.CurrentScene().name);
        var screen = Host.Screen();
        Assert.Contains("DailyScene/monthText \"" + CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Today.Month) + "\"", screen);
        // Only days of the month are active; February in a non-leap year shows 28.
        Assert.Equal(DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month), EngineHost.FindAll<DayItem>().Count(d => d.gameObject.activeInHierarchy));
        Assert.Contains("DailyScene/calendar/DayItem#" + Today + "/dayText \"" + (Today + 1) + "\"", screen);
        // Before the tenth clear, the first reward's claim button takes no clicks.
        Assert.False(Child(Host.Find("DailyGameRewardItem", 0).gameObject, "claimBtnRoot").GetComponent<BoxCollider>().enabled);

        Host.Click("DayItem", Today, "OnClickDay");
        Host.Click("OnClickPlay");
        Assert.Equal("PlayScene", Scene.CurrentScene().name);
        WinBoard();
        Assert.Contains("ClearPopup/lvNumTitle \"" + CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(DateTime.Today.Month) + " " + (Today + 1) + "\"", Host.Screen());
        Host.Click("PrizeBox", 0, "OnClickPrizeBox");
        Host.Click("OnClickClose");
        Host.Wait(2);

        // Back on the calendar: today shows its stars, and the 10th clear opens the first reward,
        // 100 coins.
        Assert.Equal("DailyScene", Scene.CurrentScene().name);
        screen = Host.Screen();
        // Once cleared, today's item shows stars in place of its day number.
        Assert.DoesNotContain("DayItem#" + Today + "/dayText", screen);
        Assert.Contains("DailyScene/calendar/DayItem#" + Today + "/starRoot/stars_0 [star_daily_", screen);
        var coins = CoinManager.Amount();
        Host.Click("DailyGameRewardItem", 0, "OnClickClaim");
        // Host.Click returns false both for a second claim of the same reward and for the second
        // reward, which is not yet reached.
        Assert.False(Host.Click("DailyGameRewardItem", 0, "OnClickClaim"));
        Assert.False(Host.Click("DailyGameRewardItem", 1, "OnClickClaim"));
        Assert.Equal(coins + 100, CoinManager.Amount());
        Assert.Equal(new[] { true, false, false }, pack.record.isRewardReceived);
        // The pack record is saved as JSON in PlayerPrefs under the pack's key.
        Assert.Contains("\"isRewardReceived\":[true,false,false]", PlayerPrefs.GetString(pack.key, ""));

        Host.Click("OnClickHelp");
        Assert.Equal(new[] { "DailyGameHelpPopup" }, Popups());
        Host.Click("OnClickOK");
        Assert.Empty(Popups());

        // Entered from the board, back leaves for the package list, where the daily badge is off.
        Host.Click("MenuOverlayHandler", 0, "OnClickBack");
        Assert.Equal("PackageScene", Scene.CurrentScene().name);
        Assert.False(Child(Scene.CurrentScene(), "dailyBadge").activeSelf);
    }

    [Fact]
    public void TheMonthsLastRewardIsAClothOnceEveryDayIsCleared()
    {
        Boot();
        var pack = Root.dailyPacks[Month];
        // rewardAmounts[2] holds two numbers: the hundreds and the remainder. For example, 305
        // gives 3 and 5 to the lookup.
        var cloth = Root.GetCharacterItemWithNumber(pack.rewardAmounts[2] / 100, pack.rewardAmounts[2] % 100);
        foreach (var level in pack.levels.Skip(1)) level.record.clearCount = 1;
        // The scene is reopened after each data change so the calendar reads the records again.
        Scene.ChangeTo("DailyScene", DailySceneHandler.PrevScene.PACKAGE);
        Assert.Contains("DailyGameRewardItem#2/rewardImage [" + cloth.category + "_" + cloth.name + "_s]", Host.Screen());
        // With only day 0 uncleared, the last reward cannot be claimed yet.
        Assert.False(Host.Click("DailyGameRewardItem", 2, "OnClickClaim"));

        pack.levels[0].record.clearCount = 1;
        Scene.ChangeTo("DailyScene", DailySceneHandler.PrevScene.PACKAGE);
        Host.Click("DailyGameRewardItem", 2, "OnClickClaim");
        Assert.True(cloth.record.isCollected);
        Assert.Contains("\"isCollected\":true", PlayerPrefs.GetString(cloth.key, ""));
        Assert.True(pack.record.isRewardReceived[2]);
    }

    [Fact]
    public void J21_AGiftLevelsGiftComesOnceAfterItsClear()
    {
        Boot();
        Assert.True(GiftManager.IsGiftLevel(0, 15));
        // PlayScene takes the package index and then the level index.
        Scene.ChangeTo("PlayScene", new object[] { 0, 15 });
        WinBoard();

        // The heart gift: unlimited hearts at once, with Get the only button (G14).
        Assert.Equal(new[] { "ClearPopup", "GiftPopup" }, Popups());
        Assert.Contains("GiftPopup/titleText \"Rolly's Gift!\"", Host.Screen());
        Assert.True(Child(Scene.CurrentPopup(), "heartRoot").activeSelf);
        // Unlimited hearts and the received flag are both set before Get is clicked.
        Assert.True(HeartManager.IsUnlimitedOn());
        Assert.True(GiftManager.IsGiftReceived(0, 15));
        Host.Click("OnClickGet");
        Assert.Equal(new[] { "ClearPopup" }, Popups());

        // A three-star clear offers no replay: the level is played again as it was entered.
        Host.Click("PrizeBox", 0, "OnClickPrizeBox");
        Host.Click("OnClickNext");
        Scene.ChangeTo("PlayScene", new object[] { 0, 15 });
        // The second clear of the same level opens no gift popup.
        WinBoard();
        Assert.Equal(new[] { "ClearPopup" }, Popups());
    }

    [Fact]
    public void AGiftForAVideoIsNotGivenWithoutOneAndAPackagesFirstClearGivesItAtOnce()
    {
        Boot();
        var levels = Root.packages[1].levels;
        // Offered again when played again, where only the clear popup in front answers its button.
        for (int clear = 1; clear <= 2; clear++)
        {
            // Level index 59 of package 1; Take(59) below clears indexes 0-58, so every level but
            // this one.
            Scene.ChangeTo("PlayScene", new object[] { 1, 59 });
            WinBoard();
            Assert.Contains("GiftPopup/titleText \"Rolly's Gift!\"", Host.Screen());
            Assert.Contains("GiftPopup/amountText \"x100\"", Host.Screen());
            var before = CoinManager.Amount();
            Host.Click("OnClickReward");
            // Each attempt adds one failed-request line to the log, so the count equals the loop
            // number. No coins are paid for it.
            Assert.Equal(clear, EngineHost.Log.Count(l => l.Contains("RewardAds GiftPopup, RequestFail")));
            Assert.Equal(new[] { "ClearPopup" }, Popups());
            Assert.Equal(before, CoinManager.Amount());
            Host.Click("PrizeBox", 0, "OnClickPrizeBox");
            Host.Click("OnClickNext");
            Host.Wait(2);
        }
        Assert.False(GiftManager.IsGiftReceived(1, 59));

        // Every other level of the package cleared: the package's first clear gives the gift with Get.
        foreach (var level in levels.Take(59)) level.record.clearCount = 1;
        Scene.ChangeTo("PlayScene", new object[] { 1, 59 });
        var coins = CoinManager.Amount();
        WinBoard();
        Assert.Contains("GiftPopup/titleText \"Package Clear!\"", Host.Screen());
        Assert.False(Child(Scene.CurrentPopup(), "rewardBtn").activeSelf);
        // The package-clear gift is credited at the clear itself, before Get is clicked.
        Assert.Equal(coins + 100, CoinManager.Amount());
        Host.Click("OnClickGet");
        Assert.True(GiftManager.IsGiftReceived(1, 59));
    }

    [Fact]
    public void TheLoginDayIsWholeDaysSinceTheFirstRunAndPastDaysShowClaimedOrMissed()
    {
        // Four days since the first run makes today day 4, so items 0-3 are past days.
        BootInstalled(TimeSpan.FromDays(4));
        Root.gameData.record.dailyRewardReceived[1] = true;
        Host.Click("OnClickPlay");

        var screen = Host.Screen();
        // A past day with no received flag shows failed, and day 1, flagged received above, shows
        // checked; today's item has no mark.
        Assert.Contains("DailyRewardPopup/DailyRewardItem#0/claimCheck [failed]", screen);
        Assert.Contains("DailyRewardPopup/DailyRewardItem#1/claimCheck [checked]", screen);
        Assert.Contains("DailyRewardPopup/DailyRewardItem#3/claimCheck [failed]", screen);
        Assert.DoesNotContain("DailyRewardItem#4/claimCheck", screen);

        // Day 4's reward, a timer, is credited (B18).
        Host.Click("OnClickClaim");
        Assert.Equal(1, Wallet.GetItemCount("timer"));
        Assert.True(Root.gameData.record.dailyRewardReceived[4]);
    }

    [Fact]
    public void ANewDayComesAfterWholeDaysForTheLoginRewardAndAtMidnightForTheSpin()
    {
        // After 23 hours it is still day 0, and day 0 is marked received, so no popup opens.
        BootInstalled(TimeSpan.FromHours(23));
        Root.gameData.record.dailyRewardReceived[0] = true;
        Host.Click("OnClickPlay");
        Assert.Empty(Popups());

        // After 25 hours it is day 1, whose reward here is one hint.
        BootInstalled(TimeSpan.FromHours(25));
        Root.gameData.record.dailyRewardReceived[0] = true;
        Host.Click("OnClickPlay");
        Host.Click("OnClickClaim");
        Assert.Equal(1, Wallet.GetItemCount("hint"));

        // Spun and last played yesterday: today's first entry opens the spin, and the button stays.
        BootInstalled(TimeSpan.FromDays(8));
        var yesterday = DateTime.Today.AddDays(-1);
        // The last-played date and the spin date use these exact string formats; the spin dated
        // yesterday leaves today's spin open.
        Root.gameData.record.lastPlayedTime = yesterday.ToString("yyyy/MM/dd");
        PlayerPrefs.SetString("MFJ_DAILY_SPIN", yesterday.ToString("yyyy/MM/dd 00:00:00"));
        Host.Click("OnClickPlay");
        Assert.Equal(new[] { "DailySpinPopup" }, Popups());
        Host.Click("OnClickClose");
        Assert.True(Child(Scene.CurrentScene(), "dailySpinButton").activeSelf);

        // Dating the spin today closes it: no popup opens and the button is hidden.
        PlayerPrefs.SetString("MFJ_DAILY_SPIN", DateTime.Today.ToString("yyyy/MM/dd 00:00:00"));
        Scene.ChangeTo("PackageScene");
        Assert.Empty(Popups());
        Assert.False(Child(Scene.CurrentScene(), "dailySpinButton").activeSelf);
    }

    [Fact]
    public void AnEarlierMonthsDayIsPlayedFromItsPackWithAHeartLeftAndItsContinueCountedThere()
    {
        Boot();
        var level = Root.dailyPacks[Month - 1].levels[4];
        // A small replacement board and two missions for day 4 of last month's pack; the tile_7
        // sprite on screen later shows this data is the one played.
        level.tiles = new[] { "07000000", "01020000", "01040000", "07060000" };
        level.missionTypes = new[] { 0, 1 };
        level.missionAmounts = new[] { 4, 5 };
        var last = DateTime.Today.AddMonths(-1);
        var name = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(last.Month);

        // The DailyScene arguments are the previous scene, the pack index and the day index.
        Scene.ChangeTo("DailyScene", new object[] { DailySceneHandler.PrevScene.PLAY, Month - 1, 4 });
        Assert.Contains("DailyScene/monthText \"" + name + "\"", Host.Screen());
        Assert.Equal(DateTime.DaysInMonth(last.Year, last.Month), EngineHost.FindAll<DayItem>().Count(d => d.gameObject.activeInHierarchy));

        // Playing needs a heart.
        HeartManager.UseHeart(5);
        Host.Click("OnClickPlay");
        Assert.Equal(new[] { "HeartPopup" }, Popups());
        Host.Click("OnClickClose");
        HeartManager.GainHeart(1);
        Host.Click("OnClickPlay");
        Host.Wait(2);
        Assert.Contains("[tile_7]", Host.Screen());

        // Out of time: the continue is counted on the daily level (G11); given up, back to its day.
        Host.Wait(5);
        Assert.Equal(new[] { "ContinuePopup" }, Popups());
        // The continue counts on this daily level's record, not on a package level.
        Assert.Equal(1, level.record.continueCount);
        Host.Click("OnClickGiveUp");
        Assert.Contains("FailPopup/lvNumTitle \"" + name + " 5\"", Host.Screen());
        Host.Click("OnClickClose");
        Assert.Equal("DailyScene", Scene.CurrentScene().name);
        Assert.Contains("DailyScene/monthText \"" + name + "\"", Host.Screen());
        // Returning after giving up leaves day 4 selected on last month's calendar.
        Assert.True(((DayItem)Host.Find("DayItem", 4)).IsSelected);
    }

    [Fact]
    public void ADayWithoutContentIsNeitherPendingNorPlayable()
    {
        Boot();
        var pack = Root.dailyPacks[Month];
        // Keeps only the levels before today, so today and the days after have no content.
        pack.levels = pack.levels.Take(Today).ToArray();
        Host.Click("OnClickPlay");
        Host.Click("OnClickClaim");
        Host.Wait(2);
        Assert.False(Child(Scene.CurrentScene(), "dailyBadge").activeSelf);

        Host.Click("OnClickDaily");
        // The calendar shows one item per level left: Today items, indexes 0 to Today - 1.
        Assert.Equal(Today, EngineHost.FindAll<DayItem>().Count(d => d.gameObject.activeInHierarchy));
        // Play with no level for the selected day does nothing, and the scene stays.
        Host.Click("OnClickPlay");
        Assert.Equal("DailyScene", Scene.CurrentScene().name);

        // A month past the data: its name, and nothing to play or claim.
        Root.dailyPacks = Root.dailyPacks.Take(Month).ToArray();
        Scene.ChangeTo("PackageScene");
        Assert.False(Child(Scene.CurrentScene(), "dailyBadge").activeSelf);
        Host.Click("OnClickDaily");
        Assert.DoesNotContain(EngineHost.FindAll<DayItem>(), d => d.gameObject.activeInHierarchy);
        Assert.Null(Host.Find("DailyGameRewardItem"));
    }
}
