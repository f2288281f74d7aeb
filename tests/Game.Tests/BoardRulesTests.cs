using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the play jobs rest on, through Level and Mahjong as the game joins them: a board
/// built from a level's tile strings, free tiles, matching, winning, shuffling and missions.
/// </summary>
public class BoardRulesTests : GameTest
{
    class Listener : IMahjongInterface
    {
        public readonly List<Mahjong.GameState> overs = new List<Mahjong.GameState>();
        public void OnSetup(Mahjong mahjong) { }
        public void OnUseHint(Vector3 a, Vector3 b) { }
        public void OnShuffle(Vector3 a, int i) { }
        public void OnMatchTile(Vector3 a, Vector3 b, Tile.TileType t) { }
        public void OnUpdateScore(int amount) { }
        public void OnChangeTileState(Vector3 a, bool m) { }
        public void OnUpdateBabyBirdMission(Vector3 a) { }
        public void OnGameOver(Mahjong.GameState state) { overs.Add(state); }
    }

    readonly Listener listener = new Listener();

    /// <summary>A game of one package with one level of these tiles ("IIMMXXYYLL").</summary>
    Mahjong Play(Data.Level level)
    {
        DataContainer<Data.Root>.Data = new Data.Root { packages = new[] { new Data.Package { levels = new[] { level } } } };
        return new Mahjong(0, 0, listener);
    }

    static Data.Level Tiles(params string[] tiles) { return new Data.Level { tiles = tiles }; }

    Tile At(Mahjong mj, int x, int y, int layer) { return mj.Tiles.Single(t => t.Ground.x == x && t.Ground.y == y && t.LayerIndex == layer); }

    [Fact]
    public void ABoardIsBuiltFromTheTileStringsWithDefaultsWhenDataIsAbsent()
    {
        // Two fixed faces, a memorial one, and four blanks over two layers.
        var mj = Play(Tiles("0501000000", "0500020000", "0000040000", "0000060000", "0000000001", "0000020001"));

        Assert.Equal(1, mj.CurrentLevel.TopLayerIndex);
        Assert.Equal(6, mj.Tiles.Count);
        Assert.True(At(mj, 0, 0, 0).IsMemorialTile);
        Assert.False(At(mj, 2, 0, 0).IsMemorialTile);
        Assert.Equal(5, At(mj, 2, 0, 0).ImageIndex);
        // Blanks got real faces, in pairs that can be matched (seasons and flowers pair by kind).
        Assert.All(mj.Tiles, t => Assert.NotEqual(0, t.ImageIndex));
        Assert.All(mj.Tiles.GroupBy(t => t.Type == Tile.TileType.NORMAL ? t.ImageIndex : -(int)t.Type), g => Assert.Equal(0, g.Count() % 2));
        // No missions in the data: one CLEAR of every tile; no star scores: three zeros.
        var mission = Assert.Single(mj.CurrentLevel.Missions);
        Assert.Equal(Mission.MType.CLEAR, mission.Type);
        Assert.Equal(6, mission.TargetAmount);
        Assert.Equal(new[] { 0, 0, 0 }, mj.CurrentLevel.StarScores);
    }

    [Fact]
    public void MissionsStarScoresAndFacePoolComeFromTheData()
    {
        var level = Tiles("0000000000", "0000020000");
        level.missionTypes = new[] { 0, 1 };
        level.missionAmounts = new[] { 2, 90 };
        level.starScores = new[] { 10, 20, 30 };
        level.tileSet = new[] { 7 };
        level.spTileSet = new[] { false, false };
        var mj = Play(level);

        Assert.Equal(new[] { Mission.MType.CLEAR, Mission.MType.TIME }, mj.CurrentLevel.Missions.Select(m => m.Type));
        Assert.Equal(90, mj.CurrentLevel.Missions[1].TargetAmount);
        Assert.Equal(new[] { 10, 20, 30 }, mj.CurrentLevel.StarScores);
        Assert.All(mj.Tiles, t => Assert.Equal(7, t.ImageIndex));
    }

    [Fact]
    public void ATileIsFreeWithNothingOnItAndASideOpen()
    {
        // A row of three, and a tile on the middle one's left half.
        var mj = Play(Tiles("0100000000", "0200020000", "0100040000", "0200030001"));

        Assert.Equal(Tile.TileState.MATCHABLE, At(mj, 0, 0, 0).State);
        Assert.Equal(Tile.TileState.UNMATCHABLE, At(mj, 2, 0, 0).State);   // both sides closed and covered
        Assert.Equal(Tile.TileState.UNMATCHABLE, At(mj, 4, 0, 0).State);   // covered by the tile above
        Assert.Equal(Tile.TileState.MATCHABLE, At(mj, 3, 0, 1).State);

        // A blocked tile is not matched: its state does not change.
        var blocked = At(mj, 2, 0, 0);
        blocked.Match();
        Assert.Equal(Tile.TileState.UNMATCHABLE, blocked.State);
    }

    [Fact]
    public void TwoFreeTilesOfOneFaceMatchAndClearingTheBoardWins()
    {
        var mj = Play(Tiles("0100000000", "0200020000", "0200040000", "0100060000"));
        Tile a = At(mj, 0, 0, 0), b = At(mj, 6, 0, 0);

        Assert.True(TileUtil.IsTwoTileMatchable(a, b));
        Assert.False(TileUtil.IsTwoTileMatchable(a, At(mj, 2, 0, 0)));
        mj.Match(a, b);
        Assert.Equal(Tile.TileState.MATCHED, a.State);
        Assert.Equal(2, mj.CurrentLevel.Missions[0].CurrentAmount);
        // Removing the ends frees the middle pair.
        Assert.Equal(Tile.TileState.MATCHABLE, At(mj, 2, 0, 0).State);

        mj.Match(At(mj, 2, 0, 0), At(mj, 4, 0, 0));
        Assert.Equal(Mahjong.GameState.WIN, mj.State);
        Assert.Equal(new[] { Mahjong.GameState.WIN }, listener.overs);
    }

    [Fact]
    public void SeasonsFlowersAndGoldMatchByKindButBabyBirdsNever()
    {
        var mj = Play(Tiles("3500000000", "3800020000", "3900040000", "9900060000", "9900080000", "9800100000", "4000120000"));
        Assert.True(TileUtil.IsTwoTileMatchable(At(mj, 0, 0, 0), At(mj, 2, 0, 0)));
        Assert.True(TileUtil.IsTwoTileMatchable(At(mj, 6, 0, 0), At(mj, 8, 0, 0)));
        Assert.False(TileUtil.IsTwoTileMatchable(At(mj, 0, 0, 0), At(mj, 4, 0, 0)));
        Assert.False(TileUtil.IsTwoTileMatchable(At(mj, 10, 0, 0), At(mj, 10, 0, 0)));
    }

    [Fact]
    public void NoFreePairLosesAndAShuffleLeavesAMatchablePair()
    {
        // Two stacks of a different face each: only the two tops are free, and they differ.
        var mj = Play(Tiles("0100000000", "0200000001", "0200040000", "0100040001"));
        mj.CheckGameState();
        Assert.Equal(Mahjong.GameState.LOSE, mj.State);

        mj.Shuffle();
        Assert.True(mj.GetMatchablePairCount() > 0);
    }

    [Fact]
    public void MissionsEndTheGame()
    {
        // A gold pair under a gold goal wins while other tiles remain.
        var gold = Tiles("9900000000", "9900020000", "0100040000", "0100060000");
        gold.missionTypes = new[] { 2 };
        gold.missionAmounts = new[] { 2 };
        var mj = Play(gold);
        mj.Match(At(mj, 0, 0, 0), At(mj, 2, 0, 0));
        Assert.Equal(Mission.MState.SUCCESS, mj.CurrentLevel.Missions[0].State);
        Assert.Equal(Mahjong.GameState.WIN, mj.State);

        // A time goal fails once its seconds are used up, and extra time pushes the limit out.
        var timed = Tiles("0100000000", "0100020000");
        timed.missionTypes = new[] { 1 };
        timed.missionAmounts = new[] { 3 };
        mj = Play(timed);
        mj.UpdateMission(Mission.MType.TIME, 2);
        mj.AddExtraTime(30);
        mj.UpdateMission(Mission.MType.TIME, 2);
        Assert.False(mj.IsTimeMissionFailed());
        mj.UpdateMission(Mission.MType.TIME, 29);
        Assert.True(mj.IsTimeMissionFailed());
    }
}
