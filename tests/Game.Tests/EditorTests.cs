/*
 * Drives the level editor from a bare EditorScene: palette clicks pick a tile, mouse clicks on
 * board cells place it (button 0) or remove it (button 1), and editor.TileStrings gives the
 * level's tile strings. The first test also loads those strings as game data into a Level to check
 * they load as a level.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J27: the level editor lays out a level's tiles with the mouse.</summary>
public class EditorTests : GameTest
{
    EditorSceneHandler editor;

    void Open()
    {
        Boot(scene: "EditorScene");
        // The cast throws if the front handler is not the editor's.
        editor = (EditorSceneHandler)Host.Front();
    }

    /// <summary>A click on the palette's tile of that index.</summary>
    static void Pick(int index)
    {
        // Single throws unless exactly one palette item has that index.
        Host.Click(EngineHost.FindAll<tk2dUIItem>().Single(i => i.GetComponent<LevelEditor.Tile>().Index == index), "SimulateClick");
    }

    /// <summary>A click on the cell (x, y); the board's cells are half a unit apart.</summary>
    static void Click(int x, int y, int button = 0) { Host.Mouse(x * 0.5f, y * 0.5f, button); }

    [Fact]
    public void TilesPlacedStackedAndRemovedGiveTheTileStringsOfALevelTheGameLoads()
    {
        Open();
        // Only the editor's overlay is open; the menu bar overlay is not.
        Assert.Equal(new[] { "EditorOverlay" }, Scene.Overlays.Select(o => o.name));

        Pick(5);
        Click(0, 0);
        Click(2, 0);
        Pick(99);
        Click(1, 1);

        // Each placement starts with the picked palette index, 05 or 99, and the 99 tile over both
        // lower tiles is on another layer.
        Assert.Equal(new[] { "0500000000", "0500020000", "9900010101" }, editor.TileStrings);
        Assert.Contains("EditorScene/tilesText \"0500000000 0500020000 9900010101\"", Host.Screen());
        // The game data is replaced by one package with one level holding the editor's strings.
        DataContainer<Data.Root>.Data = new Data.Root { packages = new[] { new Data.Package { levels = new[] { new Data.Level { tiles = editor.TileStrings } } } } };
        var level = new Level(0, 0, null);
        // The tile stacked on the two others lies on layer 1, the top.
        Assert.Equal(1, level.TopLayerIndex);
        Assert.Equal(Tile.TileType.GOLD, level.TileData.Single(t => t.LayerIndex == 1).Type);
        Assert.Equal(new[] { 5, 5 }, level.TileData.Where(t => t.LayerIndex == 0).Select(t => t.ImageIndex));

        // Right clicks at (1,1) remove the stacked tile first, then the lower tile placed at
        // (0,0), which that cell also reaches.
        Click(1, 1, 1);
        Assert.Equal(new[] { "0500000000", "0500020000" }, editor.TileStrings);
        Click(1, 1, 1);
        Assert.Equal(new[] { "0500020000" }, editor.TileStrings);
        // One tile is left drawn in the scene.
        Assert.Single(Host.Screen().Split('\n'), l => l.StartsWith("EditorScene/Tile"));
    }

    [Fact]
    public void ABirdCoversItsCellsATileOnItTakesTheCellUnderTheMouseAndAMemorialTileGetsARandomFace()
    {
        Open();
        Pick(97);
        Click(0, 0);
        Pick(94);
        Click(3, 2);
        Click(5, 0);

        Assert.Equal(new[] { "9700000000", "0001030201", "0001050000" }, editor.TileStrings);
    }
}
