using PriveLio;

/// <summary>
/// Base of the game's quests: a goal in a group (GroupIndex, one per package) at a position
/// (Index), with a text, and a progress that AchievementItem shows.
/// </summary>
public abstract class MahjongQuest : Quest
{
	public abstract int GroupIndex { get; }
	public abstract int Index { get; }
	public abstract string Description { get; }

	public abstract string GetProgress();

	/// <summary>A quest with a single step shows no progress bar.</summary>
	public virtual bool IsNeedProgress { get { return false; } }

	/// <summary>From 0 to 1.</summary>
	public virtual float Progress { get { return IsAchieved ? 1f : 0f; } }
}
