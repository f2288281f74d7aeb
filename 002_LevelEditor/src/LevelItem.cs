/*
 * One tile in a level grid. SetData reads a level's record from DataContainer and sets the locked
 * or unlocked UI, gift icons, stars and material. It also fits the level's thumbnail mesh from
 * Director.levelMeshes into a fixed box. A click reports the level index through onClickItem only
 * when the level is open.
 */
using System;
using PriveLio.Diagnostics;
using UnityEngine;

public class LevelItem : MonoBehaviour
{       
	[SerializeField]
	private tk2dTextMesh levelIndex;
	
	[SerializeField]
	private MeshFilter thumb;

	[SerializeField]
	private MeshRenderer thumbRend;

	[SerializeField]
	private tk2dSprite star1, star2, star3;

	[SerializeField]
	private GameObject unlockedUI, lockedUI;

    [SerializeField]
    private GameObject giftIcon, giftShadow;

    [SerializeField] 
    private Material normalMaterial, grayMaterial;

    private int packNum;
    private int levelNum;

	private bool isOpened;
	private bool isCleared;
	
	public Action<int> onClickItem;

	public void SetData(int _packNum, int _levelNum)
	{
        Debugger.Assert(_packNum >= 0 && _packNum < DataContainer<Data.Root>.Data.packages.Length);
        Debugger.Assert(_levelNum >= 0 && _levelNum < DataContainer<Data.Root>.Data.packages[_packNum].levels.Length);

        ResetThumb();

		Data.Level level = DataContainer<Data.Root>.Data.packages[_packNum].levels[_levelNum];
        packNum = _packNum;
        levelNum = _levelNum;
        levelIndex.text = (_levelNum + 1).ToString();

		isOpened = level.record.isOpened;
		isCleared = (level.record.clearCount>0);

		lockedUI.SetActive(!isOpened);
		unlockedUI.SetActive(isOpened);

        if (GiftManager.IsGiftLevel(_packNum, _levelNum))
        {
            giftIcon.SetActive(!GiftManager.IsGiftReceived(_packNum, _levelNum));
            giftShadow.SetActive(!GiftManager.IsGiftReceived(_packNum, _levelNum));
        }
        else
        {
            giftIcon.SetActive(false);
            giftShadow.SetActive(false);
        }

		// A locked tile's collider is off, so it takes no clicks; OnClickLevelItem also checks
		// isOpened.
		GetComponent<BoxCollider>().enabled = isOpened;
        thumbRend.material = isOpened ? normalMaterial : grayMaterial;
		SetStars(level.record.earnedStar);
        SetThumbValues();
	}

    /// <summary>
    /// Centres the mesh bounds on the tile, with x shifted by changePos, y offset by fixedPosition
    /// and z set to -2.5. It then scales the mesh up so its larger side fills 2.1; for example, 0.7
    /// wide gives a factor of 3. Meshes already larger than 2.1 keep scale 1 and are not shrunk.
    /// </summary>
    private void SetThumbValues()
    {
        // These are really lucky numbers.
        const float changeScale = 2.1f;
        const float changePos = 0.02f;
        const float fixedPosition = -0.1f;

        // The key must match the mesh table's; for example, pack 0 level 4 gives lv_thumb_0_4.
        string key = "lv_thumb_" + packNum + "_" + levelNum;
        Mesh mesh = Director.levelMeshes[key];

        thumb.mesh = mesh;

        Bounds bounds = mesh.bounds;
        thumb.transform.localPosition = new Vector3(
            -(bounds.center.x + changePos),
            fixedPosition - bounds.center.y,
            -2.5f);

        Vector3 targetSize = new Vector3(changeScale, changeScale, 1);
        Vector3 range = bounds.max - bounds.min;
        
        float zoomFactor = ComponentMax(targetSize) / ComponentMax(range);
        if (zoomFactor < 1)
            zoomFactor = 1;

        thumb.transform.localScale = new Vector3(zoomFactor, zoomFactor, 1);
    }

    private void ResetThumb()
    {
        thumb.transform.localScale = Vector3.one;
        thumb.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Only x and y are compared: the thumbnail is flat and its z scale stays 1.
    /// </summary>
    private float ComponentMax(Vector3 v)
    {
        return Mathf.Max(v.x, v.y);
    }
	
	/// <summary>
	/// Drops click handlers so a reused tile does not call an earlier owner.
	/// </summary>
	public void Clear()
	{
		onClickItem = null;
	}

	private void SetItemByOpened(bool isOpened)
	{
		star3.gameObject.SetActive(isOpened);
		star2.gameObject.SetActive(isOpened);
		star1.gameObject.SetActive(isOpened);
	}

	/// <summary>
	/// Stars fill from star1 upward, so 2 lights star1 and star2 and leaves star3 off. Any value
	/// other than 1 to 3 past the assert shows none.
	/// </summary>
	private void SetStars(int count)
	{
		string onSpr = "star_ui";
		string offSpr = "star_ui_d";
        Debugger.Assert((count >= 0) && (count <= 3));
		if(count==3){
			star3.SetSprite(onSpr);
			star2.SetSprite(onSpr);
			star1.SetSprite(onSpr);
		}
		else if(count==2){
			star3.SetSprite(offSpr);
			star2.SetSprite(onSpr);
			star1.SetSprite(onSpr);
		}
		else if(count==1){
			star3.SetSprite(offSpr);
			star2.SetSprite(offSpr);
			star1.SetSprite(onSpr);
		}
		else {
			star3.SetSprite(offSpr);
			star2.SetSprite(offSpr);
			star1.SetSprite(offSpr);
		}
	}
	
	private void OnClickLevelItem(tk2dUIItem item)
	{
        Debugger.Assert(packNum >= 0 && packNum < DataContainer<Data.Root>.Data.packages.Length);
        Debugger.Assert(levelNum >= 0 && levelNum < DataContainer<Data.Root>.Data.packages[packNum].levels.Length);

		// The level index is reported without the pack; the handler must know the pack.
		if(!isOpened)
			return;

        if (item.IsPressed)
            return;

		if (onClickItem != null)
			onClickItem(levelNum);
	}
}
