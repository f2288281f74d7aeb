/// <summary>
/// What a Tile reports to the board that owns it.
/// </summary>
public interface ITileListener
{
	void OnShuffle(Tile tile, int imgIndex);
	void OnChangeBabyBirdState(Tile tile);
	void OnChangeState(Tile tile, bool isMatchable);
}
