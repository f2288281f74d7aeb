/*
 * A BMRecycler subclass whose only operation tints its serialized tk2d sprite.
 */
using UnityEngine;



#region Thumbnail tile
public class ThumbTile : BMRecycler
{
	[SerializeField]
	private tk2dBaseSprite tileImage;

	public void SetColor(Color color)
	{
		tileImage.color = color;
	}
}
#endregion
