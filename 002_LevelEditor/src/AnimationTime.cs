/// <summary>
/// Durations of the game's animations, in seconds.
/// </summary>
public static class AnimationTime
{
	public static readonly float CAMERA_ZOOM_TIME = 0.5f;
	public static readonly float TILE_BUMP_TIME = 0.3f;
	public static readonly float BUMP_WAIT_TIME = 0.1f;
	public static readonly float TILE_MOVE_TIME = 0.2f;
	public static readonly float QUEST_DOWN_TIME = 0.4f;
	public static readonly float QUEST_WAIT_TIME = 2f;
	public static readonly float QUEST_FADE_OUT = 0.5f;
}
