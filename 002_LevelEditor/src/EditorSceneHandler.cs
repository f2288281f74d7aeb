using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The level editor: a board of cells on which a level is laid out with the mouse, shown with the
/// EditorOverlay's palette. Releasing the left button puts a tile of the face chosen in the palette
/// at the cell under the mouse, one layer above the highest tile it covers; releasing the right
/// button takes away the top tile there. The board is given as the level's tile strings.
/// </summary>
public class EditorSceneHandler : MonoBehaviour, IGameScene, IBoardInput
{
	// The board's width and height in cells; a tile covers 2x2 cells.
	const int BOARD_SIZE = 20;
	// The cells lie at z 0 and each layer one step nearer the camera, so the top tile is hit first.
	const float LAYER_GAP = 0.1f;

	[SerializeField]
	GameObject tileMold;
	[SerializeField]
	Camera cam;
	[SerializeField]
	tk2dTextMesh tilesText;

	List<LevelEditor.Tile> tiles = new List<LevelEditor.Tile>();
	Vector2 cellSize;
	int index = 0;

	/// <summary>
	/// The board as the level's tile strings, two digits each for the image, the memorial flag, x, y
	/// and the layer. A memorial tile hides its face, so it takes a random one (image 00).
	/// </summary>
	public string[] TileStrings
	{
		get
		{
			return tiles.Select(t => string.Format("{0:00}{1:00}{2:00}{3:00}{4:00}", t.MemorialTile == 1 ? 0 : t.Index,
				t.MemorialTile, t.Location.x, t.Location.y, t.Location.z)).ToArray();
		}
	}

	public void DoDataExchange()
	{

	}

	public void OnEnterScene(object param)
	{
		Scene.ShowOverlay("EditorOverlay");

		cellSize = tileMold.GetComponent<LevelEditor.Tile>().Size * 0.5f;
		for (int x = 0; x < BOARD_SIZE; ++x)
		{
			for (int y = 0; y < BOARD_SIZE; ++y)
			{
				var cell = new GameObject("Cell").AddComponent<LevelEditor.Cell>();
				cell.gameObject.AddComponent<BoxCollider>().size = cellSize;
				cell.transform.parent = transform;
				cell.transform.localPosition = new Vector3(x * cellSize.x, y * cellSize.y, 0f);
				cell.Location = new Vector3(x, y, 0f);
			}
		}

		// The empty board takes the mouse through bare tiles under layer 0, each over 2x2 cells.
		for (int x = 0; x < BOARD_SIZE; x += 2)
		{
			for (int y = 0; y < BOARD_SIZE; y += 2)
			{
				Place(Instantiate(tileMold).GetComponent<LevelEditor.Tile>(), new Vector3(x, y, -1));
			}
		}
	}

	public void OnLeaveScene()
	{
		Scene.CloseOverlay("EditorOverlay");
	}

	/// <summary>
	/// The face chosen in the palette.
	/// </summary>
	private void ChangeIndex(int index)
	{
		this.index = index;
	}

	public void OnMouseHover(Vector3 location, int index)
	{
		// The board changes only when a button is released.
	}

	public void OnMouseDown(Vector3 location, int index)
	{
	}

	public void OnMouseLeftUp(Vector3 location)
	{
		var tile = Instantiate(tileMold).GetComponent<LevelEditor.Tile>();
		tile.Index = index;
		tile.SetTileScale();

		int layer = tiles.Where(t => Covers(t, location, tile.TileScale)).Select(t => (int)t.Location.z + 1).DefaultIfEmpty(0).Max();
		Place(tile, new Vector3(location.x, location.y, layer));
		tiles.Add(tile);
		tilesText.text = string.Join(" ", TileStrings);
	}

	public void OnMouseRightUp(Vector3 location)
	{
		var top = tiles.Where(t => Covers(t, location, 1)).OrderBy(t => t.Location.z).LastOrDefault();
		if (top == null)
		{
			return;
		}

		tiles.Remove(top);
		Destroy(top.gameObject);
		tilesText.text = string.Join(" ", TileStrings);
	}

	/// <summary>
	/// Whether the tile covers any of the size x size cells from the location.
	/// </summary>
	private bool Covers(LevelEditor.Tile tile, Vector3 location, int size)
	{
		return tile.Location.x < location.x + size && location.x < tile.Location.x + tile.TileScale
			&& tile.Location.y < location.y + size && location.y < tile.Location.y + tile.TileScale;
	}

	/// <summary>
	/// Puts the tile over its cells from the location, shifted by its offset for each layer.
	/// </summary>
	private void Place(LevelEditor.Tile tile, Vector3 location)
	{
		float half = (tile.TileScale - 1) * 0.5f;
		tile.transform.parent = transform;
		tile.transform.localPosition = new Vector3((location.x + half) * cellSize.x, (location.y + half) * cellSize.y, -(location.z + 2) * LAYER_GAP)
			+ tile.Offset * location.z;
		tile.ResetTile(location, cam, this);
	}
}
