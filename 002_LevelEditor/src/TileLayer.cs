/*
 * Holds the tiles of one layer and answers queries over them: lookup by ground point, bulk reset,
 * and lists of tiles by state. Each list query builds a new list.
 */
using System.Collections.Generic;
using PriveLio.Diagnostics;

public class TileLayer {
	List<Tile> tiles = new List<Tile>();
	public List<Tile> Tiles { get { return tiles; } }

	public Tile this[int x, int y] {
		get {
			Debugger.Assert(x >= 0);
			Debugger.Assert(y >= 0);

			// A linear search that matches only a tile's ground point, not its other bounds, and
			// returns null when no tile starts there.
			return Tiles.Find(t => t.Ground.x == x && t.Ground.y == y);
		}
	}

	int layerIndex = -1;
	public int LayerIndex { get { return layerIndex; } }

	public void Init(int index, List<Tile> _tiles)
	{
		// Clears the list held before, which is the list given to the previous Init, then adopts
		// the new list itself without copying.
		tiles.Clear();

		layerIndex = index;
		tiles = _tiles;
	}

	public void Reset()
	{
		foreach (Tile tile in tiles) {
			tile.Reset();
		}
	}

	public bool IsAllTileMatched()
	{
		// An empty layer counts as all matched.
		bool retVal = true;

		foreach (Tile tile in tiles) {
			if (tile.State != Tile.TileState.MATCHED) {
				retVal = false;

				break;
			}
		}

		return retVal;
	}

	public List<Tile> GetRemainTiles()
	{
		List<Tile> retVal = new List<Tile>();

		foreach (Tile tile in tiles) {
			// Remaining tiles include those in any state other than MATCHED.
			if (tile.State != Tile.TileState.MATCHED) {
				retVal.Add(tile);
			}
		}

		return retVal;
	}

	public List<Tile> GetMatchableTiles()
	{
		List<Tile> retVal = new List<Tile>();

		foreach (Tile tile in tiles) {
			if (tile.State == Tile.TileState.MATCHABLE) {
				retVal.Add(tile);
			}
		}

		return retVal;
	}
}
