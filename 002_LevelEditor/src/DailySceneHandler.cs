using UnityEngine;

/// <summary>
/// The daily game's calendar.
/// </summary>
public class DailySceneHandler : MonoBehaviour
{
	/// <summary>The scene the calendar was entered from, where back returns to.</summary>
	public enum PrevScene
	{
		PACKAGE,
		PLAY,
	}
}
