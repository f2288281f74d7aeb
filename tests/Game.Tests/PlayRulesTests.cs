using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// The branches the play jobs rest on: the ways a game ends and goes on, the items' edge cases,
/// the tiles of their own kinds and the faces dealt, the clear popup's buttons, and the faults once
/// found in them (a daily continue is DailyTests').
/// </summary>
public class PlayRulesTests : PlayTest
{
    static string[] Row(params int[] faces)
    {
        return faces.Select((f, i) => string.Format("{0:00}00{1:00}0000", f, 2 * i)).ToArray();
    }

    static string[] PopupNames()
    {
        return Scene.Popups.Select(p => p.name).ToArray();
    }

    static bool Shown(string field)
    {
        return Field<GameObject>(Host.Front(), field).activeSelf;
    }

    [Fact]
    public void OutOfMovesIsContinuedByAShuffleOrBySpreadingTheLastTwo()
    {
        Boot();
        Wallet.Gain("shuffle", 2);
        // After the outer pair, the two free tiles differ: out of moves.
        Layout(1, 0, Row(5, 1, 2, 1, 2, 5));
        Play(1, 0);
        MatchPair();

        Assert.Equal(Mahjong.GameState.LOSE, Game.State);
        Assert.Contains("ContinuePopup/titleText \"Out of Moves!\"", Host.Screen());
        Assert.True(Shown("useBtnRoot"));
        Host.Click("OnClickUse");
        Host.Wait(4);
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Assert.Equal(1, Wallet.GetItemCount("shuffle"));
        Assert.True(Game.GetMatchablePairCount() > 0);

        // Two tiles left, one on the other: stuck; the continue lays them side by side.
        Layout(1, 0, new[] { "0100000000", "0100000001", "0200040000", "0200060000" });
        Play(1, 0);
        MatchPair();
        Assert.Equal(Mahjong.GameState.STUCK, Game.State);
        Host.Click("OnClickUse");
        Host.Wait(2);
        MatchPair();
        Host.Wait(3);
        Assert.Equal(Mahjong.GameState.WIN, Game.State);
        Assert.Equal(0, Wallet.GetItemCount("shuffle"));
    }

    [Fact]
    public void ContinuesAreOfferedTwiceThenOnlyGivingUp()
    {
        Boot();
        Wallet.Gain("timer", 1);
        CoinManager.Add(100);
        Layout(1, 0, Row(1, 2, 2, 1), 0, 4, 1, 2);
        Play(1, 0);

        // The first time over: a timer of the wallet adds 30 seconds.
        Host.Wait(2);
        Assert.True(Shown("useBtnRoot"));
        Host.Click("OnClickUse");
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Host.Wait(45);

        // The second: none left in the wallet, bought for 60 coins.
        Assert.Equal(Mahjong.GameState.TIMEOVER, Game.State);
        Assert.False(Shown("useBtnRoot"));
        Assert.True(Shown("coinBtnRoot"));
        Host.Click("OnClickCoin");
        Assert.Equal(40, CoinManager.Amount());
        Host.Wait(45);

        // The third: only giving up is offered (there is no video for an ad).
        Assert.Equal(Mahjong.GameState.TIMEOVER, Game.State);
        Assert.False(Shown("useBtnRoot"));
        Assert.False(Shown("coinBtnRoot"));
        Assert.False(Shown("adBtn"));
        Host.Click("OnClickGiveUp");
        Assert.Equal(new[] { "FailPopup" }, PopupNames());
        Assert.Equal(3, LevelData(1, 0).record.continueCount);
    }

    [Fact]
    public void AFreeGoldTileWithoutAPartnerFailsAtOnceAndReplayCostsAHeart()
    {
        Boot();
        // No mission or star data: the level has one CLEAR mission, shown failed, and no star scores.
        Layout(1, 0, new[] { "9900000000", "0100040000", "0100080000" }).starScores = null;
        Play(1, 0);
        Assert.Equal(new[] { 0, 0, 0 }, Game.CurrentLevel.StarScores);
        var hearts = HeartManager.GetHeartCount();
        var game = Game;

        MatchPair();

        Assert.Equal(Mahjong.GameState.FAIL, Game.State);
        Assert.Equal(new[] { "FailPopup" }, PopupNames());
        Assert.Single(Host.Screen().Split('\n'), l => l.StartsWith("FailPopup/") && l.EndsWith("stateImage [failed]"));
        Host.Click("OnClickReplay");
        Assert.Equal(hearts - 1, HeartManager.GetHeartCount());
        Assert.NotSame(game, Game);
        Assert.Empty(Scene.Popups);
    }

    [Fact]
    public void NoItemIsBoughtWithTooFewCoinsAndTheBombWorksOnATimeOnlyLevel()
    {
        Boot();
        Layout(1, 0, Row(1, 2, 3, 3, 2, 1), 1, 60);
        Play(1, 0);

        Host.ClickOn("OnClickHint", "PlayItem", 0);
        Assert.Contains("itemPriceText \"15\"", Host.Screen());
        Host.Click("OnClickPurchase");
        Assert.Equal(new[] { "PurchaseItemPopup", "StorePopup" }, PopupNames());
        Host.Click("OnClickClose");
        Host.Click("OnClickClose");
        Assert.Empty(Scene.Popups);
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Assert.False(Game.IsHintOn);

        // The item is asked for again, and the bomb takes three pairs even with no target mission.
        Wallet.Gain("bomb", 1);
        Host.ClickOn("OnClickBomb", "PlayItem", 2);
        Host.Wait(3);
        Assert.Equal(0, Game.RemainTileCount());
        Assert.Equal(Mahjong.GameState.WIN, Game.State);

        // A bomb the time runs out on stops with its first pair; the board it leaves, with no free
        // pair, is played on with more time, and a hint there shows nothing.
        Wallet.Gain("bomb", 1);
        Wallet.Gain("timer", 1);
        Wallet.Gain("hint", 1);
        Layout(1, 0, Row(5, 1, 2, 3, 4, 1, 2, 3, 4, 5), 1, 60);
        Play(1, 0);
        while (Game.CurrentLevel.Missions[0].GetRemainAmount() > 1) Host.Wait(0.1f);
        Host.Wait(0.8f);
        Host.ClickOn("OnClickBomb", "PlayItem", 2);
        Host.Wait(1);
        Assert.Equal(Mahjong.GameState.TIMEOVER, Game.State);
        Assert.Equal(8, Game.RemainTileCount());
        Host.Click("OnClickUse");
        Host.Wait(1);
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Host.ClickOn("OnClickHint", "PlayItem", 0);
        Assert.Equal(0, Wallet.GetItemCount("hint"));
        Assert.DoesNotContain(Game.Tiles, t => t.State != Tile.TileState.MATCHED && UI(t).IsHintOn);
    }

    [Fact]
    public void ARestartDuringABombDealsTheWholeBoardAgain()
    {
        Boot();
        Wallet.Gain("bomb", 1);
        Play(1, 0);

        Host.ClickOn("OnClickBomb", "PlayItem", 2);
        Host.Click("OnClickPause");
        Host.Wait(1);
        Host.Click("OnClickRestart");
        Host.Click("OnClickYes");
        Host.Wait(3);

        Assert.Equal(8, Game.RemainTileCount());
        Assert.Equal(0, Game.Score);
    }

    [Fact]
    public void TheBombTurnsTheHintOffSoTheNextHintShowsTheLastPair()
    {
        Boot();
        Wallet.Gain("hint", 2);
        Wallet.Gain("bomb", 1);
        Play(1, 0);

        Host.ClickOn("OnClickHint", "PlayItem", 0);
        Host.ClickOn("OnClickBomb", "PlayItem", 2);
        Host.Wait(3);
        Host.ClickOn("OnClickHint", "PlayItem", 0);

        Assert.All(Game.Tiles.Where(t => t.State != Tile.TileState.MATCHED), t => Assert.True(UI(t).IsHintOn));

        // A glowing tile selected keeps the select colour once the glow has run its course.
        var tile = UI(Game.Tiles.First(t => t.State != Tile.TileState.MATCHED));
        Host.Click(tile, "OnClickTile");
        Host.Wait(3);
        Assert.Equal(Field<Color>(tile, "SELECT_COLOR"), Field<tk2dSlicedSprite>(tile, "tileImage").color);
    }

    [Fact]
    public void ATutorialLeftBeforeItStartsDoesNotStartOnTheNextLevel()
    {
        Boot();
        Scene.ChangeTo("PlayScene", new object[] { 0, 0 });
        Assert.Equal(TutorialManager.TutorialState.READY, TutorialManager.State);
        Scene.Escape();
        Host.Click("OnClickExit");
        Host.Click("OnClickYes");
        Host.Click("OnClickClose");

        Play(1, 0);
        Host.Wait(1);

        Assert.Equal(TutorialManager.TutorialState.END, TutorialManager.State);
    }

    [Fact]
    public void HiddenFacesBabyBirdsAndGoldPairsPlayAsCoded()
    {
        Boot();

        // A hidden face shows while its tile is selected.
        Play(1, 4);
        var hidden = Game.Tiles.First(t => t.IsMemorialTile && t.State == Tile.TileState.MATCHABLE);
        Assert.Equal("tile_94", Sprite(hidden));
        Click(hidden);
        Host.Wait(0.5f);
        Assert.Equal("tile_" + hidden.ImageIndex, Sprite(hidden));
        Click(hidden);
        Host.Wait(0.5f);
        Assert.Equal("tile_94", Sprite(hidden));

        // The baby bird is never masked; it is collected once free, for 100 points and its mission,
        // which wins the level: the tiles left go for 25 each.
        Play(1, 3);
        var bird = Game.Tiles.Single(t => t.Type == Tile.TileType.BABYBIRD);
        Assert.False(Masked(bird));
        while (bird.State != Tile.TileState.MATCHED) MatchPair();
        Assert.Contains("babybird_get", BMSoundHelper.TakeEffects());
        Assert.Equal(Mission.MState.SUCCESS, Game.CurrentLevel.Missions[0].State);
        Assert.Equal(Mahjong.GameState.WIN, Game.State);
        var score = Game.Score;
        var left = Game.RemainTileCount();
        Host.Wait(4);
        Assert.Equal(score + 25 * left, Game.Score);
        Assert.Contains("ClearPopup", PopupNames());

        // Gold pairs with gold for 500; its mission done, the level is won.
        Play(1, 2);
        Assert.Equal(2, Game.Tiles.Count(t => Sprite(t) == "tile_99"));
        MatchWhilePlaying();
        Assert.Equal(Mahjong.GameState.WIN, Game.State);
        Assert.All(Game.Tiles.Where(t => t.Type == Tile.TileType.GOLD), t => Assert.Equal(Tile.TileState.MATCHED, t.State));
        Assert.True(Game.Score >= 500);
        Assert.Contains("goldtile_match", BMSoundHelper.TakeEffects());
    }

    [Fact]
    public void SeasonsAndFlowersPairByKindAndBlanksTakeTheLevelsFaces()
    {
        Boot();
        // A season and a flower, all four tiles free: they are no pair, and none is left once the
        // other pair is gone.
        Layout(1, 0, new[] { "3500000000", "4200040000", "0100080000", "0100120000" });
        Play(1, 0);
        Click(Game[0, 0, 0]);
        Click(Game[4, 0, 0]);
        MatchPair();
        Assert.Equal(Mahjong.GameState.LOSE, Game.State);

        // Two seasons of other faces pair, then two flowers.
        Layout(1, 0, Row(35, 39, 42, 38));
        Play(1, 0);
        MatchPair();
        MatchPair();
        Assert.Equal(Mahjong.GameState.WIN, Game.State);

        // Blanks are dealt from the level's own faces, without seasons and flowers where it has none.
        var data = Layout(1, 0, Row(0, 0, 0, 0));
        data.tileSet = new[] { 7 };
        data.spTileSet = new[] { false, false };
        Play(1, 0);
        Assert.All(Game.Tiles, t => Assert.Equal("tile_7", Sprite(t)));

        // A set that lists a face again gives it again.
        data.tileSet = new[] { 7, 7, 7 };
        Play(1, 0);
        Assert.All(Game.Tiles, t => Assert.Equal("tile_7", Sprite(t)));
    }

    [Fact]
    public void ABabyBirdFreeAtTheStartIsCollectedAsTheBoardLands()
    {
        Boot();
        Layout(1, 0, new[] { "9800000000", "0100040000", "0100080000" }, 3, 1);

        Play(1, 0);

        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Assert.False(Game.IsShuffleOn);
        Assert.Equal(Tile.TileState.MATCHED, Game[0, 0, 0].State);
        Assert.Equal(100, Game.Score);
        Assert.Equal(Mission.MState.SUCCESS, Game.CurrentLevel.Missions[0].State);
        MatchPair();
        Host.Wait(2);
        Assert.Equal(Mahjong.GameState.WIN, Game.State);
    }

    [Fact]
    public void ThreeStarsOnAPackagesLastLevelCloseToItsLevelsAndReplayIsFreeAndKeepsTheBest()
    {
        Boot();
        Layout(1, 59, Row(1, 1)).starScores = new[] { 5, 5, 10 };
        Play(1, 59);
        MatchPair();
        Host.Wait(3);

        Assert.Equal(3, Game.CurrentLevel.StarCount);
        Assert.Contains("ClearPopup/normalBtnRoot/PerfectRoot/Next/Text \"Close\"", Host.Screen());
        Assert.Equal("GiftPopup", Scene.CurrentPopup().name);
        Host.Click("OnClickClose");
        Host.Click("PrizeBox", 0, "OnClickPrizeBox");
        Host.Click("OnClickNext");
        Host.Wait(2);
        Assert.Equal("LevelScene", Scene.CurrentScene().name);

        // A clear below the best score keeps it; Replay deals the level again with no heart spent.
        var data = Layout(1, 0, Row(1, 2, 2, 1));
        data.starScores = new[] { 10, 20, 30 };
        data.record.bestScore = 50;
        Play(1, 0);
        var hearts = HeartManager.GetHeartCount();
        MatchPair();
        MatchPair();
        Host.Wait(3);
        Assert.Equal(50, data.record.bestScore);
        Assert.False(Field<tk2dSprite>(Host.Front(), "bestBadge").gameObject.activeSelf);
        Host.Click("PrizeBox", 0, "OnClickPrizeBox");
        Host.Click("OnClickReplay");
        Host.Wait(2);
        Assert.Empty(Scene.Popups);
        Assert.Equal(0, Game.CurrentLevel.LevelNumber);
        Assert.Equal(Mahjong.GameState.PLAY, Game.State);
        Assert.Equal(hearts, HeartManager.GetHeartCount());
        MatchPair();
        MatchPair();
        Host.Wait(3);
        Assert.Equal(2, data.record.clearCount);
    }

    [Fact]
    public void BackTwiceOnTheClearPopupPaysItsPrizesOnce()
    {
        Boot();
        Layout(1, 0, Row(1, 1));
        Play(1, 0);
        MatchPair();
        Host.Wait(3);
        Host.Click("PrizeBox", 0, "OnClickPrizeBox");
        Host.Wait(1);
        var prizes = EngineHost.FindAll<PrizeItem>().Count(p => p.gameObject.activeInHierarchy);
        var wealth = Wealth();

        Scene.Escape();
        Scene.Escape();
        Host.Wait(2);

        Assert.Equal(wealth + prizes, Wealth());
    }

    static int Wealth()
    {
        return CoinManager.Amount() + DataContainer<Data.Root>.Data.packages[1].record.collectCount.Sum() + new[] { "hint", "shuffle", "bomb", "timer" }.Sum(Wallet.GetItemCount);
    }

    [Fact]
    public void TheTimeLimitTutorialOfSetBHoldsTheClockTillTheCurtainIsTapped()
    {
        Boot("B");
        Play(0, 49);
        var tutorial = TutorialManager.Instance;
        Host.Wait(5);

        Assert.StartsWith("This level has a time", Field<tk2dTextMesh>(tutorial, "msg").text);
        Assert.True(Field<GameObject>(tutorial, "timerMask").activeSelf);
        Assert.Equal(0, Game.CurrentLevel.Missions[1].CurrentAmount);

        Host.Click(tutorial, "OnClickCurtain");
        Host.Wait(3);
        Assert.True(Game.CurrentLevel.Missions[1].CurrentAmount >= 2);
        MatchWhilePlaying();
        Host.Wait(3);
        Assert.True(DataContainer<Data.Root>.Data.gameData.record.tutorialCleared[7]);
    }
}
