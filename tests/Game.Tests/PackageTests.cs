/*
 * Walks the package list and what opens from it, always starting from a fresh Boot. ToPackageList
 * boots, plays past the login reward and waits for the list; Shown and Rolly read a child's active
 * flag and the mascot's animator state. The tests page with the arrows, open a package's levels
 * and a level's ReadyPopup, refuse then accept purchases through UncleBill, save level records and
 * boot again so the list reads the earned stars, and run out of hearts before playing.
 */
using System.Linq;
using PriveLio;
using PriveLio.Store;
using UnityEngine;
using Xunit;

/// <summary>
/// J3 browse the package list, J4 open a package and reach PlayScene through a level and ReadyPopup,
/// J5 unlock a package; then ReadyPopup's branches and the package list's mends.
/// </summary>
public class PackageTests : GameTest
{
    /// <summary>
    /// Read from DataContainer on each use, so after a later Boot it gives the data then loaded.
    /// </summary>
    static Data.Package[] Packs { get { return DataContainer<Data.Root>.Data.packages; } }

    /// <summary>From MainScene to the package list, past the first day's login reward.</summary>
    void ToPackageList()
    {
        Boot();
        Host.Click("OnClickPlay");
        // Claims the first day's login reward so its popup closes.
        Host.Click("OnClickClaim");
        // Lets the scene change finish before checking that no popup is left.
        Host.Wait(2);
        Assert.Empty(Scene.Popups);
    }

    static bool Shown(string name, Component parent = null)
    {
        // The name is looked up under the given parent, or under the current scene's root.
        var t = (parent != null ? parent.gameObject : Scene.CurrentScene()).transform.Find(name);
        return t.gameObject.activeSelf;
    }

    static string Rolly() { return Host.Find("Rolly").GetComponent<Animator>().State; }

    [Fact]
    public void BrowsingShowsTitlesStarsLocksArrowsBadgesAndTheMascotAndBackGoesToMainScene()
    {
        ToPackageList();

        var screen = Host.Screen();
        Assert.Contains("PackageScene/titleText \"" + Packs[0].display + "\"", screen);
        Assert.Contains("PackageScene/starCountRoot/starCount \"0 / " + Packs[0].TotalStarCount + "\"", screen);
        Assert.Contains("PackageItem#0/packImage [packImage_0]", screen);
        Assert.Contains("PackageItem#1/needStarCount \"" + Packs[1].needStarCount + "\"", screen);
        Assert.True(Shown("starCountRoot"));
        Assert.False(Shown("leftBtn"));
        Assert.True(Shown("rightBtn"));
        Assert.True(Shown("dailyBtn"));
        Assert.True(Shown("dailyBadge"));
        Assert.False(Shown("collectionBadge"));
        Assert.Equal("idle", Rolly());

        Host.Click("OnClickRight");
        Host.Wait(1);

        Assert.Contains("PackageScene/titleText \"" + Packs[1].display + "\"", Host.Screen());
        // Pack 1 is still locked here, so its star count is hidden.
        Assert.False(Shown("starCountRoot"));
        Assert.True(Shown("leftBtn"));
        Assert.Equal("idle", Rolly());
        // The first click already reached page 1, so this takes Packs.Length - 2 more: with four
        // packs, two clicks go from page 1 to page 3.
        for (int i = 2; i < Packs.Length; i++)
        {
            Host.Click("OnClickRight");
            Host.Wait(1);
        }
        Assert.Contains("PackageScene/titleText \"" + Packs.Last().display + "\"", Host.Screen());
        Assert.False(Shown("rightBtn"));

        Host.Click("OnClickBack");

        Assert.Equal("MainScene", Scene.CurrentScene().name);
    }

    [Fact]
    public void APackShowsItsLevelsAndALevelReachesPlaySceneThroughReadyPopup()
    {
        ToPackageList();

        Host.Click("PackageItem", 0, "OnClickPackage");

        Assert.Equal("LevelScene", Scene.CurrentScene().name);
        // Only active items count, so any kept inactive are left out.
        Assert.Equal(Packs[0].levels.Length, EngineHost.FindAll<LevelItem>().Count(l => l.gameObject.activeInHierarchy));
        var screen = Host.Screen();
        Assert.Contains("LevelScene/contents/LevelItem#0/levelIndex \"1\"", screen);
        Assert.Contains("LevelScene/contents/LevelItem#1/levelIndex \"2\"", screen);
        Assert.Contains("LevelScene/contents/LevelItem#0/star1 [star_ui_d]", screen);
        Assert.True(Shown("unlockedUI", Host.Find("LevelItem", 0)));
        Assert.True(Shown("lockedUI", Host.Find("LevelItem", 1)));
        Assert.False(Shown("giftIcon", Host.Find("LevelItem", 0)));
        // Only the last level carries the gift icon.
        Assert.True(Shown("giftIcon", Host.Find("LevelItem", Packs[0].levels.Length - 1)));
        // Levels 1 and 3 differ in extent, and so do their thumbnails' scales.
        var scales = new[] { 0, 2 }.Select(i => Host.Find("LevelItem", i).transform.Find("thumb").localScale.x).ToArray();
        Assert.All(scales, s => Assert.True(float.IsFinite(s)));
        Assert.NotEqual(scales[0], scales[1]);

        // A locked level opens no popup.
        Host.Click("LevelItem", 1, "OnClickLevelItem");
        Assert.Empty(Scene.Popups);
        Host.Click("LevelItem", 0, "OnClickLevelItem");

        screen = Host.Screen();
        Assert.Contains("ReadyPopup/lvNumTitle \"Level 1\"", screen);
        Assert.Contains("ReadyPopup/star1 [star_ui_d]", screen);
        Assert.Contains("ReadyPopup/missionItemRoot/MissionItem#0/goalText", screen);

        Host.Click("OnClickPlay");

        Assert.Equal("PlayScene", Scene.CurrentScene().name);
        // The start is logged as the package's display name, an underscore and the zero-based
        // level index.
        Assert.Contains("Analytics start " + Packs[0].display + "_0", EngineHost.Log);
        Assert.Equal(5, HeartManager.GetHeartCount());
    }

    [Fact]
    public void ALockedPackStaysLockedWhenThePurchaseIsRefusedAndOpensWhenItsStarsAreEarned()
    {
        ToPackageList();
        Host.Click("OnClickRight");
        Host.Wait(1);

        // The lock image shows PackageLockPopup; OK closes it before the purchase is tried.
        Host.Click("PackageItem", 1, "OnClickLockImage");
        Assert.Equal(new[] { "PackageLockPopup" }, Scene.Popups.Select(p => p.name));
        Host.Click("OnClickOK");
        Host.Click("PackageItem", 1, "OnClickUnlockPackage");

        // Before any AnswerPaid(true), the purchase is refused: no popup, scene not locked, pack
        // locked and no package item in the wallet.
        Assert.Empty(Scene.Popups);
        Assert.False(Scene.IsLocked);
        Assert.True(Packs[1].record.isLocked);
        Assert.Equal(0, Wallet.GetItemCount("package_" + Packs[1].id));
        Assert.True(Shown("lockedUIRoot", Host.Find("PackageItem", 1)));

        // Paid, the next package's purchase opens it at once.
        UncleBill.AnswerPaid(true);
        Host.Click("OnClickRight");
        Host.Wait(1);
        Host.Click("PackageItem", 2, "OnClickUnlockPackage");
        Assert.False(Packs[2].record.isLocked);
        Assert.False(Shown("lockedUIRoot", Host.Find("PackageItem", 2)));
        // Buying pack 2 leaves pack 1 locked.
        Assert.True(Packs[1].record.isLocked);

        // The saved records of a player who earned the stars the second package needs.
        for (int i = 0; DataContainer<Data.Root>.Data.TotalEarnedStarCount < Packs[1].needStarCount; i++)
        {
            Packs[0].levels[i].record.clearCount = 1;
            Packs[0].levels[i].record.earnedStar = 3;
            Packs[0].levels[i].SaveContext();
        }
        Assert.Empty(Errors());
        // A second Boot starts as a new process, so the package list works out the lock again from
        // the saved stars.
        Boot();
        Host.Click("OnClickPlay");
        Host.Click("OnClickRight");
        Host.Wait(1);

        Assert.False(Packs[1].record.isLocked);
        Assert.Contains("PackageItem#1/packImage [packImage_1]", Host.Screen());
        Assert.True(Shown("starCountRoot"));
        // With pack 1 now open, the mascot is in its jumpNext state instead of idle.
        Assert.Equal("jumpNext", Rolly());

        Host.Click("PackageItem", 1, "OnClickPackage");
        Host.Click("LevelItem", 0, "OnClickLevelItem");
        Host.Click("OnClickPlay");

        Assert.Equal("PlayScene", Scene.CurrentScene().name);
        Assert.Contains("Analytics start " + Packs[1].display + "_0", EngineHost.Log);
    }

    [Fact]
    public void PlayingWantsAHeartAndCancelABundleAndBackLeaveTheLevelList()
    {
        ToPackageList();
        Host.Click("PackageItem", 0, "OnClickPackage");
        // Spends every heart so playing needs one.
        HeartManager.UseHeart(HeartManager.GetHeartCount());

        Host.Click("LevelItem", 0, "OnClickLevelItem");
        Host.Click("OnClickPlay");

        // Playing without a heart puts HeartPopup over ReadyPopup.
        Assert.Equal(new[] { "ReadyPopup", "HeartPopup" }, Scene.Popups.Select(p => p.name));
        // An Escape and a Close leave both popups shut and the player on the level list.
        Scene.Escape();
        Host.Click("OnClickClose");
        Assert.Equal("LevelScene", Scene.CurrentScene().name);
        Assert.Empty(Scene.Popups);

        // A bundle bought here tells the level list that ads are gone: it reaches down to the
        // bottom, where it stood above the banner (the stand-in has none, so it is placed there).
        var list = Scene.CurrentScene().transform.Find("scroll");
        // Moved off zero so the reset the bundle causes can be seen.
        list.localPosition = Vector3.up;
        Host.Click("MenuOverlayHandler", 0, "OnClickStore");
        UncleBill.AnswerPaid(true);
        // Opens the items tab and buys the first bundle, paid.
        Host.Click("OnClickItemTap");
        Host.Click("BundleStoreItem", 0, "OnClickItem");
        Host.Click("OnClickClose");
        Assert.Equal(Vector3.zero, list.localPosition);

        // The bar's back on the level list returns to the package list.
        Host.Click("MenuOverlayHandler", 0, "OnClickBack");
        Assert.Equal("PackageScene", Scene.CurrentScene().name);
    }

    [Fact]
    public void UnpublishedPacksAreNoPages()
    {
        Boot();
        // The last pack is unpublished though it was the last played, so the list opens on the one
        // before and shows no right arrow.
        Packs.Last().isPublished = false;
        DataContainer<Data.Root>.Data.gameData.record.lastPlayedPack = Packs.Length - 1;
        Host.Click("OnClickPlay");

        Assert.Contains("PackageScene/titleText \"" + Packs[Packs.Length - 2].display + "\"", Host.Screen());
        Assert.False(Shown("rightBtn"));
    }
}
