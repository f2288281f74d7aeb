using UnityEngine;

/// <summary>
/// What Mahjong reports to its view. Tile positions are (ground x, ground y, layer).
/// </summary>
public interface IMahjongInterface
{
	void OnSetup(Mahjong mahjong);
	void OnUseHint(Vector3 tilePos, Vector3 tile2Pos);
	void OnShuffle(Vector3 tilePos, int imgIndex);
	void OnMatchTile(Vector3 tilePos, Vector3 tile2Pos, Tile.TileType type);
	void OnUpdateScore(int amount);
	void OnChangeTileState(Vector3 tilePos, bool isMatchable);
	void OnUpdateBabyBirdMission(Vector3 tilePos);
	void OnGameOver(Mahjong.GameState state);
}
