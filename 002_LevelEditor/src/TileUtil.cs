using System.Collections.Generic;

/// <summary>
/// Board rules on a list of tiles; matched tiles are out of play and count as absent.
/// </summary>
public static class TileUtil
{
	static bool InPlay(Tile t)
	{
		return t.State != Tile.TileState.MATCHED;
	}

	/// <summary>
	/// A tile is free when no tile of a higher layer lies over any of its cells, and its left or
	/// its right side is open: no tile of its own layer touches the cells beside it.
	/// </summary>
	public static bool IsTileMatchable(List<Tile> tiles, Tile tile)
	{
		List<Point> left = new List<Point>();
		List<Point> right = new List<Point>();
		for (int i = 0; i < tile.BoundScale; i++)
		{
			left.Add(new Point(tile.Ground.x - 1, tile.Ground.y + i));
			right.Add(new Point(tile.Ground.x + tile.BoundScale, tile.Ground.y + i));
		}

		bool leftOpen = true;
		bool rightOpen = true;
		foreach (Tile t in tiles)
		{
			if (t == tile || !InPlay(t))
				continue;

			if (t.LayerIndex > tile.LayerIndex && t.ContainBounds(tile.Bounds))
				return false;

			if (t.LayerIndex == tile.LayerIndex)
			{
				if (t.ContainBounds(left)) leftOpen = false;
				if (t.ContainBounds(right)) rightOpen = false;
			}
		}
		return leftOpen || rightOpen;
	}

	/// <summary>
	/// Two different tiles match when they are normal tiles of one face, or both seasons, both
	/// flowers or both gold. Baby birds never pair.
	/// </summary>
	public static bool IsTwoTileMatchable(Tile a, Tile b)
	{
		if (a == null || b == null || a == b || a.Type != b.Type)
			return false;

		if (a.Type == Tile.TileType.NORMAL)
			return a.ImageIndex == b.ImageIndex;

		return a.Type != Tile.TileType.BABYBIRD;
	}

	/// <summary>
	/// True when the tile rests on a tile of the layer below.
	/// </summary>
	public static bool HasBelowTiles(List<Tile> tiles, Tile tile)
	{
		return tiles.Exists(t => InPlay(t) && t.LayerIndex == tile.LayerIndex - 1 && t.ContainBounds(tile.Bounds));
	}

	/// <summary>
	/// The tile of that layer whose ground cell is the given one, or null.
	/// </summary>
	public static Tile GetTileWithPos(List<Tile> tiles, int layerIndex, Point ground)
	{
		return tiles.Find(t => t.LayerIndex == layerIndex && t.Ground == ground);
	}
}
