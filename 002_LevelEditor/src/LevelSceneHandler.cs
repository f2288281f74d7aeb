using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level list of a package, on its theme's background: a LevelItem per level, in rows. param is
/// object[] { int pack, int level }, the level scrolled into view. A level's click opens ReadyPopup,
/// and its "Play" starts the level in PlayScene; back returns to the package list.
/// </summary>
public class LevelSceneHandler : MonoBehaviour, IGameScene
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	[SerializeField] private tk2dUIScrollableArea scroll;
	[SerializeField] private GameObject contents;
	[SerializeField] private BackgroundChanger bgChanger;

	private int packNum;
	private List<LevelItem> itemList = new List<LevelItem>();

	private const int COLUMN_COUNT = 3;
	private const float ITEM_GAP_X = 2.2f;
	private const float ITEM_GAP_Y = 2.9f;

	public void DoDataExchange()
	{

	}

	public void OnEnterScene(object param)
	{
		if (!BMSoundHelper.IsPlaying("bgm_main"))
		{
			BMSoundHelper.PlayBGM("bgm_main");
		}

		object[] args = (object[])param;
		packNum = (int)args[0];
		bgChanger.SetBackground(packNum);
		SetupLevelList((int)args[1]);

		SwitchUIWithAd(BannerAnchor.BannerActive);
	}

	public void OnLeaveScene()
	{
		foreach (var item in itemList)
		{
			item.Clear();
			BMPool.Abandon(item.gameObject);
		}
		itemList.Clear();
	}

	private void SetupLevelList(int levelNum)
	{
		Data.Package pack = DataContainer<Data.Root>.Data.packages[packNum];
		for (int i = 0; i < pack.levels.Length; i++)
		{
			LevelItem item = BMPool.GetItem("LevelItem", contents.transform).GetComponent<LevelItem>();
			item.SetData(packNum, i);
			item.onClickItem = OnClickLevelItem;
			item.transform.localPosition = new Vector3((i % COLUMN_COUNT - 1) * ITEM_GAP_X, -(i / COLUMN_COUNT) * ITEM_GAP_Y, -0.1f);
			itemList.Add(item);
		}

		// The rows scroll from the first (0) to the last (1); the given level's row is brought into view.
		int rowCount = (pack.levels.Length + COLUMN_COUNT - 1) / COLUMN_COUNT;
		scroll.ContentLength = rowCount * ITEM_GAP_Y;
		scroll.Value = rowCount > 1 ? (float)(levelNum / COLUMN_COUNT) / (rowCount - 1) : 0f;
	}

	/// <summary>
	/// Lays the list out above the banner while ads show, or down to the bottom once they are gone
	/// (BundleStoreItem sends false after a bundle is bought here).
	/// </summary>
	private void SwitchUIWithAd(bool withAd)
	{
		float bottom = withAd ? CommonFunc.BannerHeightInWorld(cam) : 0f;
		scroll.transform.localPosition = new Vector3(0f, bottom, 0f);
	}

	private void OnClickLevelItem(int levelNum)
	{
		if (Scene.IsPopupShowing) return;

		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("ReadyPopup", new object[] { packNum, levelNum, false }, (obj) =>
		{
			if ((string)obj == "Play")
			{
				Scene.ChangeTo("PlayScene", new object[] { packNum, levelNum });
			}
		});
	}

	// Sent by the menu bar's back button, which plays the click sound.
	private void OnClickBack()
	{
		Scene.ChangeTo("PackageScene");
	}

	private void OnEscape()
	{
		Scene.ChangeTo("PackageScene");
	}
}
