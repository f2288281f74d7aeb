using System;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// J6-J14: levels of the shipped data played through PlaySceneHandler as the Scene opens it.
/// Package 1 holds a plain level (0), a time limit (1), a gold pair (2), a baby bird (3) and
/// hidden faces (4); package 0 the tutorials.
/// </summary>
public class PlayTests : PlayTest
{
    static string Text(string screen, string path)
    {
        var line = screen.Split('\n').First(l => l.Contains(path + " \""));
        return line.Substring(line.IndexOf('"')).Trim().Trim('"');
    }

    static string[] Stars()
    {
        return EngineHost.FindAll<ScoreProgress>().Single().GetComponentsInChildren<tk2dSprite>()
            .Select(s => s.spriteName).Where(n => n != null && n.StartsWith("star")).ToArray();
    }

    static string[] PopupNames()
    {
        return Scene.Popups.Select(p => p.name).ToArray();
    }

    [Fact]
    public void J6_ALevelStartsFromItsData()
    {
        Boot();

        Play(1, 1);

        var screen = Host.Screen();
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Assert.Equal("bgm_play", BMSoundHelper.BGM);
        Assert.Contains("PlayOverlay/leftWing [left_wing_1]", screen);
        // A tile on the board for each of the data, its face shown, masked while it is not free.
        Assert.Equal(LevelData(1, 1).tiles.Length, EngineHost.FindAll<TileUI>().Count(t => t.gameObject.activeInHierarchy));
        Assert.All(Game.Tiles, t => Assert.Equal("tile_" + t.ImageIndex, Sprite(t)));
        Assert.All(Game.Tiles, t => Assert.Equal(t.State == Tile.TileState.UNMATCHABLE, Masked(t)));
        Assert.Contains(Game.Tiles, t => t.State == Tile.TileState.UNMATCHABLE);
        // The missions (18 tiles to clear in 2 minutes), no star yet, no score.
        Assert.Contains("missionRoot/MissionItem#0/goalText \"X18\"", screen);
        Assert.Matches("mission_time\\]\\n.*goalText \"(02:00|01:59|01:58)\"", screen);
        Assert.Equal(new[] { 40, 60, 90 }, Game.CurrentLevel.StarScores);
        Assert.Equal(new[] { "star_ui_d", "star_ui_d", "star_ui_d" }, Stars());
        Assert.Equal("0", Text(screen, "UIController#0/scoreText"));
        // The package's theme behind the board; the item bar open on package 1, with the timer.
        Assert.Equal(new[] { 1 }, EngineHost.FindAll<MahjongTheme>().Select((t, i) => t.PlaySceneObject.activeSelf ? i : -1).Where(i => i >= 0));
        Assert.All(EngineHost.FindAll<PlayItem>(), i => Assert.False(Field<GameObject>(i, "lockedRoot").activeSelf));
        Assert.True(Field<GameObject>(Scene.Overlays.Single(o => o.name == "PlayOverlay").GetComponent<PlayOverlayHandler>(), "timerItemRoot").activeSelf);
    }

    [Fact]
    public void J7_TwoFreeTilesOfOneFaceMatchAndABlockedTileShakes()
    {
        Boot();
        Play(1, 0);
        // Free: nothing on it and a side open. Only the two on top are, over the two rows of three.
        Assert.Equal(2, Game.Tiles.Count(t => t.State == Tile.TileState.MATCHABLE));
        var blocked = Game.Tiles.First(t => t.State == Tile.TileState.UNMATCHABLE);
        BMSoundHelper.TakeEffects();

        Click(blocked);
        Host.Wait(0.1f);

        Assert.Contains("tile_cannot", BMSoundHelper.TakeEffects());
        Assert.NotEqual(Quaternion.identity, UI(blocked).transform.localRotation);
        Host.Wait(0.5f);
        Assert.Equal(Quaternion.identity, UI(blocked).transform.localRotation);
        Assert.Equal(Tile.TileState.UNMATCHABLE, blocked.State);

        var pair = Game.GetMatchablePair();
        Assert.Equal(pair[0].ImageIndex, pair[1].ImageIndex);
        Click(pair[0]);
        Click(pair[1]);
        Host.Wait(1);

        Assert.All(pair, t => Assert.Equal(Tile.TileState.MATCHED, t.State));
        Assert.Equal(6, EngineHost.FindAll<TileUI>().Count(t => t.gameObject.activeInHierarchy));
        // The ends of the rows under the pair are free now, and unmasked; the middles are not.
        Assert.All(Game.Tiles.Where(t => t.State != Tile.TileState.MATCHED), t => Assert.Equal(t.State == Tile.TileState.UNMATCHABLE, Masked(t)));
        Assert.Equal(4, Game.Tiles.Count(t => t.State == Tile.TileState.MATCHABLE));
        Assert.Contains("goalText \"X6\"", Host.Screen());
    }

    [Fact]
    public void J8_QuickMatchesRaiseTheComboAndTheScoreLightsStars()
    {
        Boot();
        Play(1, 0);

        MatchPair();
        MatchPair();
        Assert.Equal(20, Game.Score);
        Assert.Equal(new[] { "star_ui", "star_ui_d", "star_ui_d" }, Stars());
        Assert.Equal(1, Game.CurrentLevel.StarCount);

        // Three quick matches fill the first combo time: the third scores 10 x2.
        MatchPair();
        var screen = Host.Screen();
        Assert.Equal("40", Text(screen, "UIController#0/scoreText"));
        Assert.Contains("comboCounter [combo_2]", screen);
        Assert.Equal(new[] { "star_ui", "star_ui", "star_ui_d" }, Stars());
        Assert.Equal(2, Game.CurrentLevel.StarCount);

        // Left alone, the combo runs out.
        Host.Wait(8);
        Assert.Contains("comboCounter [combo_1]", Host.Screen());
        MatchPair();
        Assert.Equal(50, Game.Score);
    }

    [Fact]
    public void J9_ItemsComeFromTheWalletOrAreBoughtWithCoins()
    {
        Boot();
        CoinManager.Add(200);
        Wallet.Gain("hint", 1);
        Wallet.Gain("bomb", 1);
        Play(1, 1);

        // The hint from the wallet: a free pair of one face glows.
        Host.ClickOn("OnClickHint", "PlayItem", 0);
        var glowing = Game.Tiles.Where(t => t.State != Tile.TileState.MATCHED && UI(t).IsHintOn).ToList();
        Assert.Equal(0, Wallet.GetItemCount("hint"));
        Assert.Equal(2, glowing.Count);
        Assert.True(TileUtil.IsTwoTileMatchable(glowing[0], glowing[1]));

        // The shuffle, bought: its price asked, ShufflingPopup shown while the faces are dealt again.
        var faces = Game.Tiles.Select(t => t.ImageIndex).OrderBy(f => f).ToArray();
        Host.ClickOn("OnClickShuffle", "PlayItem", 1);
        Assert.Contains("itemPriceText \"60\"", Host.Screen());
        Host.Click("OnClickPurchase");
        Host.Wait(0.5f);
        Assert.Equal(140, CoinManager.Amount());
        Assert.Equal(new[] { "ShufflingPopup" }, PopupNames());
        Host.Wait(3);
        Assert.Empty(Scene.Popups);
        Assert.False(Game.IsShuffleOn);
        Assert.Equal(faces, Game.Tiles.Select(t => t.ImageIndex).OrderBy(f => f).ToArray());

        // The bomb from the wallet takes three pairs away.
        Host.ClickOn("OnClickBomb", "PlayItem", 2);
        Host.Wait(3);
        Assert.Equal(12, Game.RemainTileCount());

        // Extra time, bought for 60: 30 seconds more.
        Host.ClickOn("OnClickTime", "PlayItem", 3);
        Host.Click("OnClickPurchase");
        Host.Wait(1);
        Assert.Equal(80, CoinManager.Amount());
        Assert.Equal(150, Game.CurrentLevel.Missions[1].TargetAmount);
        Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { Game.HintUsed, Game.ShuffleUsed, Game.BombUsed, Game.TimerUsed });

        // A shuffle with one plain tile free beside a gold pair deals it a pair with the tile it blocks.
        Wallet.Gain("shuffle", 1);
        Layout(1, 0, new[] { "0100000000", "0100020000", "9900040000", "9900080000" });
        Play(1, 0);
        Host.ClickOn("OnClickShuffle", "PlayItem", 1);
        Host.Wait(3);
        Assert.False(Game.IsShuffleOn);
        Assert.Equal(new[] { 1, 1, 99, 99 }, Game.Tiles.Select(t => t.ImageIndex).OrderBy(f => f).ToArray());
    }

    [Fact]
    public void J10_TimeOverOffersAContinueAndGivingUpFailsForAHeart()
    {
        Boot();
        Play(1, 1);
        var hearts = HeartManager.GetHeartCount();

        while (Game.State == Mahjong.GameState.PLAY) Host.Wait(5);

        Assert.Equal(Mahjong.GameState.TIMEOVER, Game.State);
        Assert.Equal(new[] { "ContinuePopup" }, PopupNames());
        var screen = Host.Screen();
        Assert.Contains("ContinuePopup/titleText \"Out of Time!\"", screen);
        Assert.Contains("ContinuePopup/normalBtnRoot/coinBtnRoot/coinAmount \"60\"", screen);
        Assert.Equal(1, LevelData(1, 1).record.continueCount);

        Host.Click("OnClickGiveUp");

        Assert.Equal(new[] { "FailPopup" }, PopupNames());
        screen = Host.Screen();
        Assert.Contains("FailPopup/lvNumTitle \"Level 2\"", screen);
        Assert.Equal(2, screen.Split('\n').Count(l => l.StartsWith("FailPopup/") && l.EndsWith("stateImage [failed]")));
        Assert.Equal(hearts, HeartManager.GetHeartCount());

        Host.Click("OnClickClose");

        Assert.Equal(hearts - 1, HeartManager.GetHeartCount());
        Assert.Equal("LevelScene", Scene.CurrentScene().name);
    }

    [Fact]
    public void J11_PauseResumesRestartsAndExitsAndSavesItsSettings()
    {
        Boot();
        Play(1, 0);
        var hearts = HeartManager.GetHeartCount();

        Host.Click("OnClickPause");
        Assert.Equal(Mahjong.GameState.PAUSE, Game.State);
        Assert.Equal(new[] { "PausePopup" }, PopupNames());
        // Music, sound and auto zoom turned off, and the settings popup opened and closed.
        Host.ClickOn("OnClickMusicBtn", "tk2dUIToggleButton", 0);
        Host.ClickOn("OnClickSoundBtn", "tk2dUIToggleButton", 1);
        Host.ClickOn("OnClickZoomToggle", "tk2dUIToggleButton", 2);
        Assert.Null(BMSoundHelper.BGM);
        Host.Click("OnClickSetting");
        Assert.Equal("SettingPopup", Scene.CurrentPopup().name);
        Host.Click("OnClickClose");
        Host.Click("OnClickPlay");
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Assert.Empty(Scene.Popups);

        // Restart asks first (No goes back to the pause menu), then costs a heart and deals the level again.
        var game = Game;
        Host.Click("OnClickPause");
        Host.Click("OnClickRestart");
        Assert.Contains("NewBoardPopup/title \"Restart Game?\"", Host.Screen());
        Host.Click("OnClickNo");
        Assert.Equal(new[] { "PausePopup" }, PopupNames());
        Host.Click("OnClickRestart");
        Host.Click("OnClickYes");
        Assert.NotSame(game, Game);
        Assert.Equal(hearts - 1, HeartManager.GetHeartCount());
        Host.Wait(2);

        // Exit asks first, then leads to FailPopup.
        Host.Click("OnClickPause");
        Host.Click("OnClickExit");
        Assert.Contains("NewBoardPopup/title \"Quit Game?\"", Host.Screen());
        Host.Click("OnClickYes");
        Assert.Equal(new[] { "FailPopup" }, PopupNames());

        Boot();
        var setting = DataContainer<Data.Root>.Data.gameData.record.setting;
        Assert.Equal(new[] { false, false, false }, new[] { setting.isMusicOn, setting.isSoundOn, setting.isAutoZoomOn });
        Assert.False(BMSoundHelper.EnableBGM);
    }

    [Fact]
    public void J12_AWinShowsTheClearPopupSavesTheRecordsAndOpensTheNextLevel()
    {
        Boot();
        Level cleared = null;
        Action<Level> onCleared = l => cleared = l;
        ClearPopupHandler.onClearedLevel += onCleared;
        try
        {
            Play(1, 0);
            var hearts = HeartManager.GetHeartCount();
            MatchWhilePlaying();

            Assert.Equal(new[] { "ClearRibbonPopup" }, PopupNames());
            Host.Wait(3);
            Assert.Equal(new[] { "ClearPopup" }, PopupNames());
            var screen = Host.Screen();
            Assert.Contains("ClearPopup/lvNumTitle \"Level 1\"", screen);
            // A pair a second scores 60, short of the third star (70): Replay is offered beside Next.
            Assert.Equal(new[] { 60, 2 }, new[] { Game.Score, Game.CurrentLevel.StarCount });
            Assert.Contains("ClearPopup/normalBtnRoot/RetryRoot/Next/Text \"Next\"", screen);
            Assert.True(Field<GameObject>(Host.Front(), "replayBtn").activeInHierarchy);
            Assert.Contains("ClearPopup/scoreText \"" + Game.Score + "\"", screen);
            var record = LevelData(1, 0).record;
            Assert.Equal(new[] { 1, Game.CurrentLevel.StarCount, Game.Score }, new[] { record.clearCount, record.earnedStar, record.bestScore });
            Assert.True(Field<tk2dSprite>(Host.Front(), "bestBadge").gameObject.activeSelf);
            Assert.True(LevelData(1, 1).record.isOpened);
            Assert.Same(Game.CurrentLevel, cleared);

            // Next waits for a prize box; the first is free, the others then cost 30 coins.
            Host.Click("OnClickNext");
            Assert.Equal(new[] { "ClearPopup" }, PopupNames());
            Host.Click("PrizeBox", 0, "OnClickPrizeBox");
            Host.Wait(1);
            Assert.Contains("PrizeBox#1/priceBtnRoot/priceText \"30\"", Host.Screen());
            Host.Click("OnClickNext");
            Host.Wait(2);

            // The prizes are claimed: coins and a collectable of the package. Next offers level 2.
            Assert.True(CoinManager.Amount() > 0);
            Assert.True(DataContainer<Data.Root>.Data.packages[1].record.collectCount.Sum() > 0);
            Assert.Equal(new[] { "ReadyPopup" }, PopupNames());
            Assert.Contains("ReadyPopup/lvNumTitle \"Level 2\"", Host.Screen());
            Host.Click("OnClickPlay");
            Host.Wait(2);
            Assert.Equal(1, Game.CurrentLevel.LevelNumber);
            Assert.Equal(hearts, HeartManager.GetHeartCount());
        }
        finally
        {
            ClearPopupHandler.onClearedLevel -= onCleared;
        }

        Boot();
        Assert.Equal(1, LevelData(1, 0).record.clearCount);
        Assert.True(LevelData(1, 1).record.isOpened);
        // The level list's bar shows the star total.
        Director.BuildLevelMeshDic(1, () => Scene.ChangeTo("LevelScene", new object[] { 1, 0 }));
        Assert.Contains("MenuOverlay/starRoot/starCountText \"2\"", Host.Screen());
    }

    [Theory]
    [InlineData("A", new[] { 0, 1, 3, 4, 6, 9, 11, 12, 17 })]
    [InlineData("B", new[] { 0, 2, 7, 8, 11, 19, 29, 49, 50 })]
    [InlineData("C", new[] { 0, 2, 7, 8, 11, 14, 19, 29, 49, 50 })]
    public void J13_EachTutorialLevelOfEachDataVariantLeadsThroughItsSteps(string variant, int[] levels)
    {
        Boot(variant);
        for (int i = 0; i < levels.Length; i++)
        {
            Play(0, levels[i]);
            var tutorial = TutorialManager.Instance;
            var items = Field<System.Collections.Generic.List<GameObject>>(tutorial, "items");
            Host.Wait(1);
            Assert.Equal(TutorialManager.TutorialState.ONGOING, TutorialManager.State);
            // The tutorial's curtain covers the items.
            Assert.False(Host.ClickOn("OnClickHint", "PlayItem", 0));

            // A step shows an item to use, a message to tap away, or masks over the pair to take.
            while (TutorialManager.State == TutorialManager.TutorialState.ONGOING)
            {
                if (items.Any(o => o.activeSelf))
                {
                    Host.Click("TutorialManager", 0, "OnClickTutorialItem");
                }
                else if (Field<GameObject>(tutorial, "tapToContinue").activeSelf)
                {
                    Host.Click("TutorialManager", 0, "OnClickCurtain");
                }
                else
                {
                    Host.Click("TutorialManager", 0, "OnClickMask", 0);
                    Host.Click("TutorialManager", 0, "OnClickMask", 1);
                }
                Host.Wait(4);
            }

            // With the steps done, the rest of the board is the player's; winning ends the tutorial.
            MatchWhilePlaying();
            Host.Wait(3);
            Assert.Equal(Mahjong.GameState.WIN, Game.State);
            Assert.Equal(TutorialManager.TutorialState.END, TutorialManager.State);
            Assert.True(DataContainer<Data.Root>.Data.gameData.record.tutorialCleared[i]);
        }
    }

    [Fact]
    public void J14_IdleForNineSecondsShowsTheMascotAndTheHintLureTillATap()
    {
        Boot();
        Play(1, 0);
        var rolly = Field<GameObject>(EngineHost.FindAll<UIController>().Single(), "rollyRoot");
        var lure = Field<GameObject>(EngineHost.FindAll<PlayItem>().First(i => i.Id == "hint"), "lureEffect");

        Host.Wait(9.5f);

        Assert.True(rolly.activeSelf);
        Assert.True(lure.activeSelf);

        // A tap hides them and starts the wait again: taps 3 s apart keep them away.
        for (int i = 0; i < 4; i++)
        {
            Click(Game.GetMatchablePair()[0]);
            Host.Wait(3);
            Assert.False(rolly.activeSelf);
            Assert.False(lure.activeSelf);
        }
    }
}
