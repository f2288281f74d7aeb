using UnityEngine;

namespace LevelEditor {
	/// <summary>
	/// One cell of the editor's board grid, hit by a raycast; Location is its grid position.
	/// </summary>
	public class Cell : MonoBehaviour {
		public Vector3 Location { get; set; }
	}
}
