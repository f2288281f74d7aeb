/*
 * Plays levels and walks the package, level, collection and character scenes to check quests,
 * collectables, wardrobe items and per-package themes. Tests change records of the loaded data in
 * place, save them, then Boot again to check what survives a restart. Private theme fields are set
 * by reflection before any scene reads them. A quest's banner, a collection claim and a wardrobe
 * change each read and write the same saved records, so every test starts from Boot.
 */
using System.Linq;
using System.Reflection;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>J22-J25: quests and their banner and rewards, the collection, the wardrobe, and the
/// packages' themes; then the rules they rest on.</summary>
public class ProgressTests : PlayTest
{
    /// <summary>
    /// The loaded data; tests edit its records directly to set up states that would take many
    /// levels to reach.
    /// </summary>
    static Data.Root Root { get { return DataContainer<Data.Root>.Data; } }

    /// <summary>
    /// Writes a non-public instance field by reflection; a wrong name makes GetField return null
    /// and the call then throws.
    /// </summary>
    static void SetField(object owner, string name, object value)
    {
        owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
    }

    /// <summary>Plays the level as ReadyPopup's Play opens it, clicking free pairs until the board
    /// is cleared, and lets the clear popup show its stars.</summary>
    void ClearLevel(int pack, int level)
    {
        Play(pack, level);
        MatchWhilePlaying();
        // The wait lets the win's popups settle before the caller reads the screen or clicks on.
        Host.Wait(3);
    }

    /// <summary>
    /// Single throws unless exactly one active item has the key, so inactive copies in the list are
    /// ignored.
    /// </summary>
    static AchievementItem Achievement(string key)
    {
        return EngineHost.FindAll<AchievementItem>().Single(a => a.gameObject.activeInHierarchy && a.Key == key);
    }

    /// <summary>
    /// Reads the child's own activeSelf, not whether it is visible through its parents; a missing
    /// path makes Find return null and the call throws.
    /// </summary>
    static bool Active(Component owner, string path)
    {
        return owner.transform.Find(path).gameObject.activeSelf;
    }

    /// <summary>Goes from the title to the package list, past the login reward.</summary>
    static void ToPackages()
    {
        Host.Click("OnClickPlay");
        ClaimLoginReward();
    }

    /// <summary>The package list offers the day's login reward once a day.</summary>
    static void ClaimLoginReward()
    {
        // Once the day's reward is taken the popup stays closed, so later visits skip the claim.
        if (!Scene.IsPopupOpen("DailyRewardPopup")) return;
        Host.Click("OnClickClaim");
        Host.Wait(3);
    }

    [Fact]
    public void ClearingAQuestsLevelShowsItsBannerAndItsRewardIsClaimedInTheCollection()
    {
        Boot();
        // Level index 5 of package 1 is the sixth level, the one ClearFruityForest6 tracks.
        ClearLevel(1, 5);

        var quest = (MahjongQuest)QuestManager.Quests.Single(q => q is ClearFruityForest6);
        Assert.Equal(Quest.STATE.ACHIEVED, quest.State);
        Assert.Contains("QuestBanner/questBannerRoot/QuestBanner#0/questTitle \"Can you feel my Heart?\"", Host.Screen());
        Host.Wait(3);
        // The banner leaves on its own after the wait.
        Assert.DoesNotContain("questTitle", Host.Screen());

        Scene.ChangeTo("PackageScene");
        ClaimLoginReward();
        Host.Click("OnClickCollection");
        // Fifty achievements are listed, hidden ones not counted.
        Assert.Equal(50, EngineHost.FindAll<AchievementItem>().Count(a => a.gameObject.activeInHierarchy));
        var item = Achievement("MFJ_ACHIEVE_200");
        Assert.Contains("/AchievementItem#6/normalRoot/Title \"Can you feel my Heart?\"", Host.Screen());
        Assert.Contains("/AchievementItem#6/normalRoot/Desc \"Clear level 6 in Fruity Forest.\"", Host.Screen());
        Assert.True(Active(item, "claimBtnRoot"));

        int coins = CoinManager.Amount();
        Host.Click(item, "OnClickClaim");
        // A claim pays 5 coins and marks the achievement's key as claimed in PlayerPrefs with 1.
        Assert.Equal(coins + 5, CoinManager.Amount());
        Assert.Equal(1, PlayerPrefs.GetInt("MFJ_ACHIEVE_200", 0));
        Assert.False(Active(item, "claimBtnRoot"));
        Assert.True(Active(item, "claimedRoot"));
    }

    [Fact]
    public void PrizeBoxesFillTheCollectionWhoseCompletedPackageGivesItsWardrobeItem()
    {
        Boot();
        var pack = Root.packages[1];
        ClearLevel(1, 0);
        // The first prize box is opened for free.
        Host.Click("PrizeBox", 0, "OnClickPrizeBox");
        Host.Wait(1);
        Host.Click("OnClickClose");
        Host.Wait(2);
        // A first clear always gives collectables.
        Assert.True(pack.record.collectCount.Sum() > 0);

        Assert.Equal("LevelScene", Scene.CurrentScene().name);
        Host.Click("MenuOverlayHandler", 0, "OnClickBack");
        ClaimLoginReward();
        Host.Click("OnClickCollection");
        Assert.Equal("CollectionScene", Scene.CurrentScene().name);
        string screen = Host.Screen();
        for (int i = 0; i < 4; i++)
        {
            // Each of the four kinds shows its count against the 20 needed.
            Assert.Contains("CollectionSceneItem#1/counts_" + i + " \"" + pack.record.collectCount[i] + "/20\"", screen);
        }
        Assert.Contains("CollectionSceneItem#1/rewardImage [4_strawberry_s]", screen);

        Host.Click("OnClickHelp");
        Assert.Equal("CollectionHelpPopup", Scene.CurrentPopup().name);
        Host.Click("OnClickOK");
        Assert.Null(Scene.CurrentPopup());

        // A package is complete once each of its four counts reaches 20 (more shows as 20), not one
        // short: the package list's badge tells of it until its reward, its own wardrobe item, is
        // claimed.
        var packs = new[] { pack, Root.packages[2], Root.packages[3] };
        // Package 1 has one count over 20 and is complete; package 2 has exactly 20 of each and is
        // complete; package 3 is one short at 19.
        pack.record.collectCount = new[] { 20, 20, 25, 20 };
        packs[1].record.collectCount = new[] { 20, 20, 20, 20 };
        packs[2].record.collectCount = new[] { 20, 20, 20, 19 };
        // Each record is saved so the package list reads the new counts.
        foreach (var p in packs) p.SaveContext();
        Host.Click("MenuOverlayHandler", 0, "OnClickBack");
        // The badge shows because two packages are complete with rewards unclaimed.
        Assert.True(Active(Scene.CurrentScene().transform, "collectionBadge"));
        Host.Click("OnClickCollection");
        Assert.Contains("CollectionSceneItem#1/counts_2 \"20/20\"", Host.Screen());
        // Items for packages 1 to 3, in the same order as packs.
        var items = EngineHost.FindAll<CollectionSceneItem>().Where(c => c.gameObject.activeInHierarchy && c.PackIndex > 0 && c.PackIndex < 4).ToList();
        // Host.Click returns whether the claim went through: it does for the two complete
        // packages, not for the one at 19.
        Assert.Equal(new[] { true, true, false }, items.Select(item => Host.Click(item, "OnClickClaim")).ToArray());

        var names = new[] { "strawberry", "blossom", "surfer" };
        Assert.Equal(new[] { true, true, false }, names.Select(name => Root.GetCharacterItemWithName(name).record.isCollected));
        Assert.Equal(new[] { true, true, false }, packs.Select(p => p.record.hasRewardReceived));
        Assert.All(items.Take(2), item => Assert.True(Active(item, "claimedRoot")));
        // An alpha of 1 shows the claimed reward's image fully opaque.
        Assert.All(items.Take(2), item => Assert.Equal(1f, Field<tk2dBaseSprite>(item, "rewardImage").color.a));
        Host.Click("MenuOverlayHandler", 0, "OnClickBack");
        Assert.False(Active(Scene.CurrentScene().transform, "collectionBadge"));

        // The rewards are the player's in the wardrobe, after a restart too.
        Boot();
        ToPackages();
        Host.Click("OnClickCharacter");
        // A had item shows no type mark in the wardrobe.
        Assert.All(names.Take(2), name => Assert.False(Active(Tile(name), "typeMark")));
    }

    [Fact]
    public void TheWardrobeTriesOnRollsBackBuysWearsUndressesAndSavesItsItemsAndASetIsWornAlone()
    {
        Boot();
        // The mustache and the set reward are given to the player before the wardrobe opens.
        foreach (var name in new[] { "mustache", "reward" })
        {
            Root.GetCharacterItemWithName(name).record.isCollected = true;
            Root.GetCharacterItemWithName(name).SaveContext();
        }
        ToPackages();
        Host.Click("OnClickCharacter");
        Assert.Equal("CharacterScene", Scene.CurrentScene().name);
        Assert.Equal(Root.characterItems.Length, EngineHost.FindAll<CharacterItem>().Count(c => c.gameObject.activeInHierarchy));
        Assert.Contains("CharacterScene/contents/CharacterItem#3/image [0_crown_s]", Host.Screen());
        Assert.Contains("CharacterScene/contents/CharacterItem#3/typeMark [lock_challenge]", Host.Screen());
        // Rolly wears what is tried on; GetCurrentWearIndex reads the index worn in a slot, -1
        // when empty.
        var rolly = Host.Find("Rolly") as Rolly;

        // Not had (the daily game's reward): tried on, then rolled back by the next click; nothing is saved.
        Host.Click(Tile("crown"), "OnClickItem");
        // The crown, item 3, is shown on Rolly while the saved head accessory stays -1.
        Assert.Equal(3, rolly.GetCurrentWearIndex(0));
        Host.Click(Tile("crown"), "OnClickItem");
        Assert.Equal(-1, rolly.GetCurrentWearIndex(0));
        Assert.Equal(-1, Root.character.record.headAcc);

        // Buyable: tried on, then bought by the next click for its price; without the coins the store opens.
        Assert.Contains("CharacterScene/contents/CharacterItem#0/priceRoot/price \"100\"", Host.Screen());
        Host.Click(Tile("ribbon"), "OnClickItem");
        Host.Click(Tile("ribbon"), "OnClickItem");
        // With no coins the second click opens the store instead of buying.
        Assert.Equal("StorePopup", Scene.CurrentPopup().name);
        Assert.False(Root.GetCharacterItemWithName("ribbon").record.isCollected);
        Host.Click("OnClickClose");
        // Exactly the ribbon's price, so the buy leaves the coins 100 lower.
        CoinManager.Add(100);
        int coins = CoinManager.Amount();
        Host.Click(Tile("ribbon"), "OnClickItem");
        Assert.Equal(coins - 100, CoinManager.Amount());
        Assert.True(Root.GetCharacterItemWithName("ribbon").record.isCollected);

        // Had: worn and saved, after a restart too, then taken off and saved.
        Boot();
        // The ribbon, item 0, was saved as worn by the purchase.
        Assert.Equal(0, Root.character.record.headAcc);
        ToPackages();
        Host.Click("OnClickCharacter");
        rolly = Host.Find("Rolly") as Rolly;
        Assert.Equal(0, rolly.GetCurrentWearIndex(0));
        Assert.True(Tile("ribbon").IsChecked);
        Host.Click(Tile("ribbon"), "OnClickItem");
        Assert.Equal(-1, rolly.GetCurrentWearIndex(0));
        var record = Root.character.record;
        Assert.Equal(-1, record.headAcc);

        // The set (number 3, as the mustache) is worn alone; a single item then takes its place,
        // with nothing that was worn before the set.
        var names = new[] { "ribbon", "mustache", "reward" };
        // The ribbon goes back on the head (0) and the mustache on the face (3).
        Host.Click(Tile("ribbon"), "OnClickItem");
        Host.Click(Tile("mustache"), "OnClickItem");
        Assert.Equal(new[] { 0, 3 }, new[] { record.headAcc, record.faceAcc });
        // Wearing the set clears both single slots to -1.
        Host.Click(Tile("reward"), "OnClickItem");
        Assert.True(record.isWearSetItem);
        Assert.Equal(new[] { -1, -1 }, new[] { record.headAcc, record.faceAcc });
        Assert.Equal(new[] { false, false, true }, names.Select(n => Tile(n).IsChecked));
        // Leaving the set puts on only the mustache; the ribbon worn before the set stays off.
        Host.Click(Tile("mustache"), "OnClickItem");
        Assert.False(record.isWearSetItem);
        Assert.Equal(new[] { -1, 3 }, new[] { record.headAcc, record.faceAcc });
        Assert.Equal(new[] { false, true, false }, names.Select(n => Tile(n).IsChecked));

        Host.Click("MenuOverlayHandler", 0, "OnClickBack");
        Assert.Equal("PackageScene", Scene.CurrentScene().name);
    }

    [Fact]
    public void ThePackageListTheLevelListAndTheBoardTakeTheirPackagesTheme()
    {
        Boot();
        // Each package gets its own colour with red at i/10, so package 1's is 0.1, 0.5, 0.25.
        for (int i = 0; i < Root.packages.Length; i++)
        {
            var theme = ThemeManager.GetTheme(i);
            var color = new Color(i / 10f, 0.5f, 0.25f, 1f);
            SetField(theme, "titleTextColor", color);
            SetField(theme, "packageColorSet", new MahjongTheme.PackageColorSet { bg = color, pinLight1 = color });
            SetField(theme, "playColorSet", new MahjongTheme.PlayColorSet { outerBG = color, bg3 = color });
        }
        var pack1 = new Color(0.1f, 0.5f, 0.25f, 1f);

        ToPackages();
        // The package list moves from package 0 to package 1.
        Host.Click("OnClickRight");
        Host.Wait(1);
        var scene = Scene.CurrentScene().transform;
        Assert.Equal(pack1, scene.Find("titleText").GetComponent<tk2dTextMesh>().color);
        Assert.Equal(pack1, scene.Find("bgChanger/outerBG").GetComponent<tk2dBaseSprite>().color);
        Assert.Equal(pack1, scene.Find("bgChanger/pinLight").GetComponent<tk2dBaseSprite>().color);

        // The level meshes are built first and the scene changes in the callback.
        Director.BuildLevelMeshDic(1, () => Scene.ChangeTo("LevelScene", new object[] { 1, 0 }));
        Assert.Equal(pack1, Scene.CurrentScene().transform.Find("bgChanger/outerBG").GetComponent<tk2dBaseSprite>().color);

        Scene.ChangeTo("PlayScene", new object[] { 1, 0 });
        Host.Wait(2);
        var bg = (PlaySceneBackgroundChanger)Host.Find("PlaySceneBackgroundChanger");
        Assert.Equal(pack1, Field<tk2dBaseSprite>(bg, "outerBG").color);
        Assert.Equal(pack1, Field<tk2dBaseSprite>(bg, "bg3").color);
        var themes = Field<MahjongTheme[]>(ThemeManager.Instance, "themes");
        // Only package 1's theme shows its play-scene object.
        Assert.Equal(new[] { 1 }, Enumerable.Range(0, themes.Length).Where(i => themes[i].PlaySceneObject.activeSelf));
    }

    [Fact]
    public void AQuestIsAchievedOnlyByTheFirstClearOfItsOwnLevelAndItsRewardIsClaimedOnce()
    {
        Boot();
        var quest = QuestManager.Quests.Single(q => q is ClearFruityForest6);
        // Level index 4 is not the quest's level, so the quest keeps tracking and no banner shows.
        ClearLevel(1, 4);
        Assert.Equal(Quest.STATE.TRACKING, quest.State);
        Assert.DoesNotContain("questTitle", Host.Screen());

        // After a restart the quest is achieved by the saved clear.
        var level = Root.packages[1].levels[5];
        // A saved clearCount of 1 stands for a clear made before the restart.
        level.record.clearCount = 1;
        level.SaveContext();
        Boot();
        Assert.Equal(Quest.STATE.ACHIEVED, QuestManager.Quests.Single(q => q is ClearFruityForest6).State);

        // Its reward is claimed once; a goal not reached yet has its claim button off.
        Scene.ChangeTo("CollectionScene");
        // An achievement not reached has its claim button's collider off, so it cannot be clicked.
        Assert.False(Achievement("MFJ_ACHIEVE_201").transform.Find("claimBtnRoot/claimButton").GetComponent<BoxCollider>().enabled);
        var item = Achievement("MFJ_ACHIEVE_200");
        Host.Click(item, "OnClickClaim");
        Host.Click(item, "OnClickClaim");
        // The second claim adds nothing: the total is one reward of 5.
        Assert.Equal(5, CoinManager.Amount());

        // Claimed, after a restart too; a second clear shows no banner.
        Boot();
        Scene.ChangeTo("CollectionScene");
        item = Achievement("MFJ_ACHIEVE_200");
        Assert.False(Active(item, "claimBtnRoot"));
        Assert.True(Active(item, "claimedRoot"));
        ClearLevel(1, 5);
        // The second clear raises the count to 2 without achieving the quest again.
        Assert.Equal(2, Root.packages[1].levels[5].record.clearCount);
        Assert.DoesNotContain("questTitle", Host.Screen());
    }

    /// <summary>
    /// Finds the one active wardrobe item by name; Single throws on none or several.
    /// </summary>
    static CharacterItem Tile(string name)
    {
        return EngineHost.FindAll<CharacterItem>().Single(c => c.gameObject.activeInHierarchy && c.Name == name);
    }
}
