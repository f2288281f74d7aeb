/*
 * Builds the level editor's tile palette on wake: 42 tiles in a scrolling column and 6 in a left
 * column, each cloned from one template and wired to the same click handler. A click sends the
 * tile's Index to the current scene as a "ChangeIndex" message, so the scene decides what the
 * index means. Space toggles the whole UI.
 */
using UnityEngine;

public class EditorOverlayHandler : MonoBehaviour, IUIOverlay, IHandlerBase 
{

	[SerializeField]
	GameObject tileMold;
	[SerializeField]
	GameObject bbSizeText;
	[SerializeField]
	GameObject ui;
	[SerializeField]
	Transform leftContents;
	[SerializeField]
	Transform contents;
	[SerializeField]
	Camera cam;
	[SerializeField]
	tk2dUIScrollableArea scroll;
	/// <summary>
	/// Label values for the left column, read by loop position i; only entries 1 to 4 are ever
	/// shown.
	/// </summary>
	float[] babyBirdSizes = new float[] { 0, 3f, 2.5f, 2f, 1f };

	void Awake()
	{
		Vector2 pos = new Vector3 (-1f, -1.5f, 0);

		// Each tile sits 2.5 units below the previous one, starting at y = -1.5.
		for(int i = 0; i < 42; ++i)
		{
			var tile = Instantiate(tileMold).GetComponent<LevelEditor.Tile>();
			tile.transform.parent = contents;
			tile.transform.localScale = Vector3.one * 0.5f;
			tile.transform.localPosition = pos;
			tile.Index = i;
            tile.ResetTile(Vector3.one * i, cam, null);
			tile.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickUIItem;
			pos.y -= 2.5f;
		}

		// After 42 steps pos.y is -1.5 - 42 * 2.5 = -106.5, so the scroll length is 106.5, start
		// offset included.
		scroll.ContentLength = Mathf.Abs( pos.y );

		pos = new Vector3 (-1.2f, -1.5f, 0);

		for(int i = 0; i < 6; ++i)
		{
			var tile = Instantiate(tileMold).GetComponent<LevelEditor.Tile>();
			tile.transform.parent = leftContents;
			tile.transform.localScale = Vector3.one * 0.5f;
			tile.transform.localPosition = pos;
			// Left tiles take Index 94 to 99, not following on from the 0 to 41 of the main
			// column.
			tile.Index = 94 + i;
			tile.ResetTile(Vector3.one * i, cam, null);
			tile.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickUIItem;

			// Index 95 to 98 means i is 1 to 4, the same i used to read babyBirdSizes.
			if(tile.Index >= 95 && tile.Index < 99)
			{
				TextMesh t = Instantiate(bbSizeText).GetComponent<TextMesh>();
				t.text = babyBirdSizes[i].ToString();
				t.transform.parent = tile.transform;
				t.transform.localPosition = new Vector3(0.3f,-1f,-1f);
			}

			pos.y -= 2.5f;
		}
	}

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Space)) 
		{
			ui.SetActive(!ui.activeSelf);
		}
	}

	public void DoDataExchange()
	{

	}

	public void OnEnterUIOveray(object param)
	{

	}

	public void OnLeaveUIOveray()
	{

	}

	public void OnClickUIItem(tk2dUIItem item)
	{
        Scene.CurrentScene().SendMessage("ChangeIndex", item.GetComponent<LevelEditor.Tile>().Index);
	}
}
