using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A level played as the Scene opens it: the game in front, its tiles clicked on their TileUI,
/// and levels whose tiles and missions a test lays out in the loaded data.
/// </summary>
public abstract class PlayTest : GameTest
{
    static readonly FieldInfo game = typeof(PlaySceneHandler).GetField("mahjong", BindingFlags.Instance | BindingFlags.NonPublic);

    /// <summary>A level of the loaded data.</summary>
    protected static Data.Level LevelData(int pack, int level)
    {
        return DataContainer<Data.Root>.Data.packages[pack].levels[level];
    }

    /// <summary>Gives the level these tiles ("IIMMXXYYLL") and missions (type, amount, ...); with
    /// none, it has no mission data.</summary>
    protected static Data.Level Layout(int pack, int level, string[] tiles, params int[] missions)
    {
        var data = LevelData(pack, level);
        data.tiles = tiles;
        data.missionTypes = missions.Length == 0 ? null : missions.Where((m, i) => i % 2 == 0).ToArray();
        data.missionAmounts = missions.Length == 0 ? null : missions.Where((m, i) => i % 2 == 1).ToArray();
        return data;
    }

    /// <summary>Opens the level as ReadyPopup's Play does, and lets the board land.</summary>
    protected void Play(int pack, int level)
    {
        Scene.ChangeTo("PlayScene", new object[] { pack, level });
        Host.Wait(2);
    }

    protected static Mahjong Game
    {
        get { return (Mahjong)game.GetValue(Scene.CurrentScene().GetComponent<PlaySceneHandler>()); }
    }

    protected static TileUI UI(Tile t)
    {
        var pos = new Vector3(t.Ground.x, t.Ground.y, t.LayerIndex);
        return EngineHost.FindAll<TileUI>().Single(u => u.gameObject.activeInHierarchy && u.Pos == pos);
    }

    protected static void Click(Tile t)
    {
        Host.Click(UI(t), "OnClickTile");
    }

    /// <summary>Clicks a free pair, then lets the match play out.</summary>
    protected static void MatchPair()
    {
        var pair = Game.GetMatchablePair();
        Click(pair[0]);
        Click(pair[1]);
        Host.Wait(1);
    }

    /// <summary>Matches free pairs while the game is on (a shipped level's faces are dealt at random,
    /// each face to one pair, so any free pair may go first).</summary>
    protected static void MatchWhilePlaying()
    {
        while (Game.State == Mahjong.GameState.PLAY) MatchPair();
    }

    protected static string Sprite(Tile t)
    {
        return Field<tk2dSlicedSprite>(UI(t), "tileImage").spriteName;
    }

    protected static bool Masked(Tile t)
    {
        return UI(t).transform.Find("mask").gameObject.activeSelf;
    }

    protected static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
    }
}
