using UnityEngine;

/// <summary>
/// Mouse input on the level editor's board, as grid locations (x, y, layer).
/// </summary>
public interface IBoardInput
{
	void OnMouseHover(Vector3 location, int index);
	void OnMouseDown(Vector3 location, int index);
	void OnMouseLeftUp(Vector3 location);
	void OnMouseRightUp(Vector3 location);
}
