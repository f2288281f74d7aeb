using System;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>J6-J14: a level played through PlaySceneHandler as the Scene opens it.</summary>
public class PlayTests : PlayTest
{
    /// <summary>A row of tiles with fixed faces, two grid cells apart: ends free, middles blocked.</summary>
    static string[] Row(params int[] faces)
    {
        return faces.Select((f, i) => string.Format("{0:00}00{1:00}0000", f, 2 * i)).ToArray();
    }

    static string Text(string screen, string path)
    {
        var line = screen.Split('\n').First(l => l.Contains(path + " \""));
        return line.Substring(line.IndexOf('"')).Trim().Trim('"');
    }

    [Fact]
    public void J6_ALevelStartsFromItsData()
    {
        Boot();
        var data = Layout(1, 0, Row(1, 2, 2, 1), 0, 4, 1, 90);

        Play(1, 0);

        var screen = Host.Screen();
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Assert.Equal("bgm_play", BMSoundHelper.BGM);
        Assert.Contains("PlayOverlay/leftWing [left_wing_1]", screen);
        // One tile on the board for each of the data, its face shown; the blocked middle two masked.
        Assert.Equal(4, EngineHost.FindAll<TileUI>().Count(t => t.gameObject.activeInHierarchy));
        Assert.All(Game.Tiles, t => Assert.Equal("tile_" + t.ImageIndex, Field<tk2dSlicedSprite>(UI(t), "tileImage").spriteName));
        Assert.Equal(new[] { false, true, true, false }, Game.Tiles.OrderBy(t => t.Ground.x).Select(Masked));
        // The missions, the star scores with no star earned yet, and the score.
        Assert.Contains("missionRoot/MissionItem#0/goalText \"X4\"", screen);
        Assert.Matches("mission_time\\]\\n.*goalText \"01:(30|29|28)\"", screen);
        Assert.Equal(data.starScores, Game.CurrentLevel.StarScores);
        Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("[star_ui_d]")));
        Assert.Equal("0", Text(screen, "UIController#0/scoreText"));
        // The package's theme behind the board; the item bar open on package 1, with the timer.
        Assert.Equal(new[] { 1 }, EngineHost.FindAll<MahjongTheme>().Select((t, i) => t.PlaySceneObject.activeSelf ? i : -1).Where(i => i >= 0));
        var items = EngineHost.FindAll<PlayItem>().ToList();
        Assert.Equal(new[] { "hint", "shuffle", "bomb", "timer" }, items.Select(i => i.Id));
        Assert.All(items, i => Assert.False(Field<GameObject>(i, "lockedRoot").activeSelf));
        Assert.True(Field<GameObject>(Scene.Overlays.Single(o => o.name == "PlayOverlay").GetComponent<PlayOverlayHandler>(), "timerItemRoot").activeSelf);
    }

    [Fact]
    public void J7_TwoFreeTilesOfOneFaceMatchAndABlockedTileShakes()
    {
        Boot();
        Layout(1, 0, Row(1, 2, 2, 1));
        Play(1, 0);
        var left = Game[0, 0, 0];
        var middle = Game[2, 0, 0];
        BMSoundHelper.TakeEffects();

        Click(middle);
        Host.Wait(0.1f);

        Assert.Contains("tile_cannot", BMSoundHelper.TakeEffects());
        Assert.NotEqual(Quaternion.identity, UI(middle).transform.localRotation);
        Host.Wait(0.5f);
        Assert.Equal(Quaternion.identity, UI(middle).transform.localRotation);
        Assert.Equal(Tile.TileState.UNMATCHABLE, middle.State);

        Click(left);
        Click(Game[6, 0, 0]);
        Host.Wait(1);

        Assert.Equal(Tile.TileState.MATCHED, left.State);
        Assert.Equal(2, EngineHost.FindAll<TileUI>().Count(t => t.gameObject.activeInHierarchy));
        Assert.False(Masked(middle));
        Assert.Contains("goalText \"X2\"", Host.Screen());
    }

    [Fact]
    public void J7_MemorialTilesBabyBirdsAndGoldPairsPlayAsCoded()
    {
        Boot();
        // A gold pair, a pair of hidden faces, and a baby bird between two tiles; missions: 2 gold, 1 bird.
        Layout(1, 0, new[] { "9900000000", "9900040000", "0501000400", "0501040400", "0300000800", "9800020800", "0300040800" }, 2, 2, 3, 1);
        Play(1, 0);
        var hidden = Game[0, 4, 0];
        var bird = Game[2, 8, 0];
        var image = Field<tk2dSlicedSprite>(UI(hidden), "tileImage");

        Assert.Equal("tile_94", image.spriteName);
        Click(hidden);
        Host.Wait(0.5f);
        Assert.Equal("tile_5", image.spriteName);
        Click(Game[4, 4, 0]);
        Host.Wait(1);
        Assert.Equal(Tile.TileState.MATCHED, hidden.State);

        // The bird is collected once its sides are freed: 100 points and the bird mission.
        Assert.Equal(Tile.TileState.UNMATCHABLE, bird.State);
        Click(Game[0, 8, 0]);
        Click(Game[4, 8, 0]);
        Host.Wait(2);
        Assert.Equal(Tile.TileState.MATCHED, bird.State);
        Assert.Equal(120, Game.Score);
        Assert.Equal(Mission.MState.SUCCESS, Game.CurrentLevel.Missions[1].State);

        // Gold pairs with gold for 500; the gold mission done, the level is won.
        Click(Game[0, 0, 0]);
        Click(Game[4, 0, 0]);
        Host.Wait(3);
        Assert.Equal(620, Game.Score);
        Assert.Equal(Mahjong.GameState.WIN, Game.State);
        Assert.Contains("ClearPopup", Scene.Popups.Select(p => p.name));
    }

    [Fact]
    public void J8_QuickMatchesRaiseTheComboAndTheScoreLightsStars()
    {
        Boot();
        Layout(1, 0, Row(1, 2, 3, 4, 4, 3, 2, 1)).starScores = new[] { 10, 30, 100 };
        Play(1, 0);

        MatchPair();
        MatchPair();
        MatchPair();

        // Three quick matches fill the first combo time: the third scores 10 x2.
        var screen = Host.Screen();
        Assert.Equal("40", Text(screen, "UIController#0/scoreText"));
        Assert.Contains("comboCounter [combo_2]", screen);
        Assert.Equal(new[] { "star_ui", "star_ui", "star_ui_d" }, EngineHost.FindAll<ScoreProgress>().Single().GetComponentsInChildren<tk2dSprite>().Select(s => s.spriteName).Where(n => n != null && n.StartsWith("star")));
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
        Layout(1, 0, Row(1, 2, 3, 4, 4, 3, 2, 1), 0, 8, 1, 60);
        Play(1, 0);

        // The hint from the wallet: a free pair of one face glows.
        Host.ClickOn("OnClickHint", "PlayItem", 0);
        var glowing = EngineHost.FindAll<TileUI>().Where(t => t.IsHintOn).ToList();
        Assert.Equal(0, Wallet.GetItemCount("hint"));
        Assert.Equal(2, glowing.Count);
        Assert.Equal(Game[glowing[0].X, glowing[0].Y, 0].ImageIndex, Game[glowing[1].X, glowing[1].Y, 0].ImageIndex);

        // The shuffle, bought: its price asked, ShufflingPopup shown while the faces are dealt again.
        var faces = Game.Tiles.Select(t => t.ImageIndex).OrderBy(f => f).ToArray();
        Host.ClickOn("OnClickShuffle", "PlayItem", 1);
        Assert.Contains("itemPriceText \"60\"", Host.Screen());
        Host.Click("OnClickPurchase");
        Host.Wait(0.2f);
        Assert.Equal(140, CoinManager.Amount());
        Assert.Equal(new[] { "ShufflingPopup" }, Scene.Popups.Select(p => p.name));
        Host.Wait(3);
        Assert.Empty(Scene.Popups);
        Assert.False(Game.IsShuffleOn);
        Assert.Equal(faces, Game.Tiles.Select(t => t.ImageIndex).OrderBy(f => f).ToArray());

        // The bomb from the wallet takes three pairs away.
        Host.ClickOn("OnClickBomb", "PlayItem", 2);
        Host.Wait(3);
        Assert.Equal(2, Game.RemainTileCount());

        // Extra time, bought for 60: 30 seconds more.
        Host.ClickOn("OnClickTime", "PlayItem", 3);
        Host.Click("OnClickPurchase");
        Host.Wait(1);
        Assert.Equal(80, CoinManager.Amount());
        Assert.Equal(90, Game.CurrentLevel.Missions[1].TargetAmount);
        Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { Game.HintUsed, Game.ShuffleUsed, Game.BombUsed, Game.TimerUsed });
    }

    [Fact]
    public void J10_TimeOverOffersAContinueAndGivingUpFailsForAHeart()
    {
        Boot();
        Layout(1, 0, Row(1, 2, 2, 1), 0, 4, 1, 5);
        Play(1, 0);
        var hearts = HeartManager.GetHeartCount();

        Host.Wait(5);

        Assert.Equal(Mahjong.GameState.TIMEOVER, Game.State);
        Assert.Equal(new[] { "ContinuePopup" }, Scene.Popups.Select(p => p.name));
        var screen = Host.Screen();
        Assert.Contains("ContinuePopup/titleText \"Out of Time!\"", screen);
        Assert.Contains("ContinuePopup/coinAmount \"60\"", screen);
        Assert.Equal(1, LevelData(1, 0).record.continueCount);

        Host.Click("OnClickGiveUp");

        Assert.Equal(new[] { "FailPopup" }, Scene.Popups.Select(p => p.name));
        screen = Host.Screen();
        Assert.Contains("FailPopup/lvNumTitle \"Level 1\"", screen);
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
        Layout(1, 0, Row(1, 2, 2, 1));
        Play(1, 0);
        var hearts = HeartManager.GetHeartCount();

        Host.Click("OnClickPause");
        Assert.Equal(Mahjong.GameState.PAUSE, Game.State);
        Assert.Equal(new[] { "PausePopup" }, Scene.Popups.Select(p => p.name));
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

        // Restart asks first, then costs a heart and deals the level again.
        var game = Game;
        Host.Click("OnClickPause");
        Host.Click("OnClickRestart");
        Assert.Contains("NewBoardPopup/title \"Restart Game?\"", Host.Screen());
        Host.Click("OnClickYes");
        Assert.NotSame(game, Game);
        Assert.Equal(hearts - 1, HeartManager.GetHeartCount());
        Host.Wait(2);

        // Exit asks first, then leads to FailPopup.
        Host.Click("OnClickPause");
        Host.Click("OnClickExit");
        Host.Click("OnClickYes");
        Assert.Equal(new[] { "FailPopup" }, Scene.Popups.Select(p => p.name));

        Boot();
        var setting = DataContainer<Data.Root>.Data.gameData.record.setting;
        Assert.Equal(new[] { false, false, false }, new[] { setting.isMusicOn, setting.isSoundOn, setting.isAutoZoomOn });
        Assert.False(BMSoundHelper.EnableBGM);
    }

    [Fact]
    public void J12_AWinShowsTheClearPopupSavesTheRecordsAndOpensTheNextLevel()
    {
        Boot();
        Layout(1, 0, Row(1, 2, 2, 1)).starScores = new[] { 10, 20, 30 };
        Level cleared = null;
        Action<Level> onCleared = l => cleared = l;
        ClearPopupHandler.onClearedLevel += onCleared;
        try
        {
            Play(1, 0);
            var hearts = HeartManager.GetHeartCount();
            MatchPair();
            MatchPair();

            Assert.Equal(new[] { "ClearRibbonPopup" }, Scene.Popups.Select(p => p.name));
            Host.Wait(3);
            Assert.Equal(new[] { "ClearPopup" }, Scene.Popups.Select(p => p.name));
            var screen = Host.Screen();
            Assert.Contains("ClearPopup/lvNumTitle \"Level 1\"", screen);
            Assert.Contains("ClearPopup/scoreText \"20\"", screen);
            var record = LevelData(1, 0).record;
            Assert.Equal(new[] { 1, 2, 20 }, new[] { record.clearCount, record.earnedStar, record.bestScore });
            Assert.True(Field<tk2dSprite>(Host.Front(), "bestBadge").gameObject.activeSelf);
            Assert.True(LevelData(1, 1).record.isOpened);
            Assert.Same(Game.CurrentLevel, cleared);

            // Next waits for a prize box; the first is free, the others then cost 30 coins.
            Host.Click("OnClickNext");
            Assert.Equal(new[] { "ClearPopup" }, Scene.Popups.Select(p => p.name));
            Host.Click("PrizeBox", 0, "OnClickPrizeBox");
            Host.Wait(1);
            Assert.Contains("PrizeBox#1/priceText \"30\"", Host.Screen());
            Host.Click("OnClickNext");
            Host.Wait(2);

            // The prizes are claimed: coins and a collectable of the package.
            Assert.True(CoinManager.Amount() > 0);
            Assert.True(DataContainer<Data.Root>.Data.packages[1].record.collectCount.Sum() > 0);
            Assert.Equal(new[] { "ReadyPopup" }, Scene.Popups.Select(p => p.name));
            Scene.ClosePopup("ReadyPopup", "Play");
            Host.Wait(2);
            Assert.Equal(1, Game.CurrentLevel.LevelNumber);
            Assert.Equal(hearts, HeartManager.GetHeartCount());
        }
        finally
        {
            ClearPopupHandler.onClearedLevel -= onCleared;
        }

        Boot();
        Assert.Equal(20, LevelData(1, 0).record.bestScore);
        Assert.True(LevelData(1, 1).record.isOpened);
    }

    [Theory]
    [InlineData("A", "0100072000 0100132000 0200061601 0200141601", "cmm")]
    [InlineData("B", "0100041400 0100161400 9900101300 9900101500", "cmc")]
    [InlineData("C", "0100091401 0100131401 0200111301 0200161400", "cmm")]
    public void J13_TheFirstTutorialOfEachDataVariantLeadsThroughItsSteps(string variant, string tiles, string steps)
    {
        Boot(variant);
        Layout(0, 0, tiles.Split(' '));
        Play(0, 0);
        var tutorial = TutorialManager.Instance;
        var masks = Field<System.Collections.Generic.List<GameObject>>(tutorial, "maskObjects");
        Host.Wait(1);

        Assert.Equal(TutorialManager.TutorialState.ONGOING, TutorialManager.State);
        Assert.StartsWith("Hi! I'm Rolly.", Field<tk2dTextMesh>(tutorial, "msg").text);
        // The items wait while the tutorial is on.
        Host.ClickOn("OnClickHint", "PlayItem", 0);
        Assert.Empty(Scene.Popups);

        // Messages go on with a tap on the curtain; a step with targets, with a tap on each mask.
        foreach (var step in steps)
        {
            if (step == 'c')
            {
                Host.Click(tutorial, "OnClickCurtain");
            }
            else
            {
                Host.Click(tutorial, "OnClickMask", masks[0].GetComponent<tk2dUIItem>() ?? masks[0].AddComponent<tk2dUIItem>());
                Host.Click(tutorial, "OnClickMask", masks[1].GetComponent<tk2dUIItem>() ?? masks[1].AddComponent<tk2dUIItem>());
            }
            Host.Wait(1.5f);
        }
        // With the steps done, the rest of the board is the player's; clearing it ends the tutorial.
        if (Game.RemainTileCount() > 0)
        {
            Assert.Equal(TutorialManager.TutorialState.WAIT, TutorialManager.State);
            MatchPair();
        }
        Host.Wait(2);

        Assert.Equal(TutorialManager.TutorialState.END, TutorialManager.State);
        Assert.True(DataContainer<Data.Root>.Data.gameData.record.tutorialCleared[0]);
        Assert.Equal(Mahjong.GameState.WIN, Game.State);
    }

    [Fact]
    public void J14_IdleForNineSecondsShowsTheMascotAndTheHintLureTillATap()
    {
        Boot();
        Layout(1, 0, Row(1, 2, 2, 1));
        Play(1, 0);
        var rolly = Field<GameObject>(EngineHost.FindAll<UIController>().Single(), "rollyRoot");
        var lure = Field<GameObject>(EngineHost.FindAll<PlayItem>().First(i => i.Id == "hint"), "lureEffect");

        Host.Wait(9.5f);

        Assert.True(rolly.activeSelf);
        Assert.True(lure.activeSelf);

        Input.SetMouseButton(0, true);
        Host.Wait(0.5f);
        Input.SetMouseButton(0, false);

        Assert.False(rolly.activeSelf);
        Assert.False(lure.activeSelf);
    }
}
