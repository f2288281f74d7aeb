namespace LevelEditor {
	/// <summary>
	/// A level the editor hands to the play scene to try out.
	/// </summary>
	public class TestLevelInfo {
	}
}
