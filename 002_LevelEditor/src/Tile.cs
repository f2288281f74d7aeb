/*
 * Models one board tile. Its image index sets the tile type, and Init builds its bounds as a
 * square of grid points starting at the ground point. State starts UNMATCHABLE; SetMatchable
 * switches between MATCHABLE and UNMATCHABLE and tells the listener, Match moves a MATCHABLE tile
 * to MATCHED, and Reset returns to the original image and UNMATCHABLE. Shuffle changes the image
 * and type but keeps originImageIndex and the bounds.
 */
using System;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public class Tile {
	public enum TileState {
		NONE = 0,
		MATCHABLE,
		MATCHING,
		UNMATCHABLE,
		MATCHED
	}

	public enum TileType {
		NONE = 0,
		NORMAL,
		SEASON,
		FLOWER,
		GOLD,
		BABYBIRD,
	}

	TileType type = TileType.NONE;
	TileState tileState;

	public TileType Type { get { return type; } }
	public TileState State { get { return tileState; } }

	int layerIndex = -1;
	int imageIndex = -1;
	int originImageIndex = -1;
	bool _isMemorialTile = false;
	public bool IsMemorialTile { get {return _isMemorialTile;} set {_isMemorialTile = value;} }
	List<Point> bounds = new List<Point>();
	public List<Point> Bounds { get { return bounds; } }
	public int BoundScale { get; set; }
	/// <summary>
	/// The ground point is the first bound, added at i = 0, j = 0.
	/// </summary>
	public Point Ground { get { Debugger.Assert(bounds.Count > 0); return bounds[0]; } }
	public int LayerIndex { get { return layerIndex; } }
	public int ImageIndex { get { return imageIndex; } }
	public int OriginImageIndex { get { return originImageIndex; } }
	public bool IsFlip { get; set; }

	ITileListener listener;

	public void Init(int imgIndex, Point ground, int layer, ITileListener _listener)
	{
		Debugger.Assert(imgIndex >= 0);
		Debugger.Assert((int)TileType.NORMAL == 1);

		listener = _listener;
		tileState = TileState.UNMATCHABLE;

		imageIndex = imgIndex;
		originImageIndex = imgIndex;

		SetTypeByIndex(imgIndex);

		layerIndex = layer;
		SetBounds(ground);
	}

	public void Shuffle(int imgIndex)
	{
		imageIndex = imgIndex;
		SetTypeByIndex(imgIndex);

		if (listener != null) {
			listener.OnShuffle(this, imgIndex);
		}
	}

	public void Reset()
	{
		tileState = TileState.UNMATCHABLE;

		// Reset undoes shuffles by restoring the image index and the type it gives.
		imageIndex = originImageIndex;
		SetTypeByIndex(imageIndex);

		// The state is already UNMATCHABLE here, so this call returns early and the listener hears
		// nothing.
		SetMatchable(false);
	}

	/// <summary>
	/// Runs on Init, Shuffle and Reset so the type always follows the current image index.
	/// </summary>
	void SetTypeByIndex(int imgIndex)
	{
		if (imgIndex >= 35 && imgIndex <= 38) {
			type = TileType.SEASON;
		}
		else if (imgIndex >= 39 && imgIndex <= 42) {
			type = TileType.FLOWER;
		}
		else if (imgIndex >= 95 && imgIndex <= 98) {
			type = TileType.BABYBIRD;
		}
		else if (imgIndex == 99) {
			type = TileType.GOLD;
		}
		else {
			type = TileType.NORMAL;
		}
	}

	void SetBounds(Point ground)
	{
		if (bounds.Count > 0) {
			bounds.Clear();
		}

		BoundScale = 2; // bound가 하나도 없을 수 없으니 2부터 초기화.

		// Only image indexes 95 to 97 widen the square; 98 and all others keep 2.
		if (imageIndex == 95) {
			BoundScale = 6;
		}
		else if (imageIndex == 96) {
			BoundScale = 5;
		}
		else if (imageIndex == 97) {
			BoundScale = 4;
		}
		else if (imageIndex == 98) {
			BoundScale = 2;
		}

		// Adds BoundScale squared points row by row, so ground (3, 4) with scale 2 gives (3, 4),
		// (4, 4), (3, 5), (4, 5). The bounds depend on the image index at Init only.
		for (int i = 0; i < BoundScale; i++) {
			for (int j = 0; j < BoundScale; j++) {
				bounds.Add(new Point(ground.x + j, ground.y + i));
			}
		}
	}

	/// <summary>
	/// True when any given point falls inside this tile's bounds; an empty list gives false.
	/// </summary>
	public bool ContainBounds(List<Point> _bounds)
	{
		foreach (Point p in _bounds) {
			if (ContainPoint(p)) {
				return true;
			}
		}
		return false;
	}

	public bool ContainPoint(Point target)
	{
		foreach (Point p in bounds) {
			if (p == target) {
				return true;
			}
		}
		return false;
	}

	public void SetMatchable(bool isMatchable)
	{
		// Tiles in NONE or MATCHED keep their state.
		if (tileState == TileState.NONE || tileState == TileState.MATCHED) {
			return;
		}
		
		TileState changeState = isMatchable ? TileState.MATCHABLE : TileState.UNMATCHABLE;

		// Listener calls happen only on a real change.
		if (tileState == changeState) {
			return;
		}
		
		tileState = changeState;

		// Baby bird tiles notify only on becoming matchable, through their own callback, while
		// other types notify both ways.
		if (type == TileType.BABYBIRD) {
			if (tileState != TileState.MATCHABLE) {
				return;
			}

			if (listener != null) {
				listener.OnChangeBabyBirdState(this);
			}
		}
		else {
			if (listener != null) {
				listener.OnChangeState(this, isMatchable);
			}
		}
	}

	public void Match()
	{
		if (tileState != TileState.MATCHABLE) {
			return;
		}

		tileState = TileState.MATCHED;
	}

	/// <summary>
	/// Skips the MATCHABLE check that Match applies.
	/// </summary>
	public void ForceMatched()
	{
		tileState = TileState.MATCHED;
	}
}
