using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Data;

/// <summary>
/// The wardrobe: Rolly and the CharacterItems of each category, a row a category. A click on an
/// item the player has puts it on, or takes it off when worn, and what is worn is saved. An item
/// not had is tried on (selected) until the next click, which rolls it back; for a buyable one that
/// click buys it for its price in coins instead. Back returns to the package list.
/// </summary>
public class CharacterSceneHandler : MonoBehaviour, IGameScene
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	[SerializeField] private Transform rollyRoot;
	[SerializeField] private Transform contents;

	private Rolly rolly;
	private List<CharacterItem> itemList = new List<CharacterItem>();
	// The item tried on, which is not had.
	private CharacterItem selected;

	private const float ITEM_GAP_X = 1.8f;
	private const float ITEM_GAP_Y = 1.8f;

	public void DoDataExchange()
	{

	}

	public void OnEnterScene(object param)
	{
		if (!BMSoundHelper.IsPlaying("bgm_main"))
		{
			BMSoundHelper.PlayBGM("bgm_main");
		}

		rolly = BMPool.GetItem<Rolly>("Rolly", rollyRoot);
		rolly.Init();

		for (int category = 0; category <= Data.CharacterItem.Category.Set; category++)
		{
			var items = DataContainer<Root>.Data.characterItems.Where(i => i.category == category).OrderBy(i => i.number).ToList();
			for (int i = 0; i < items.Count; i++)
			{
				CharacterItem item = BMPool.GetItem("CharacterItem", contents).GetComponent<CharacterItem>();
				item.Init(category, items[i].number);
				item.onClickItem = OnClickItem;
				item.transform.localPosition = new Vector3(i * ITEM_GAP_X, -category * ITEM_GAP_Y, -0.1f);
				itemList.Add(item);
			}
		}

		UpdateCheckMarks();
	}

	public void OnLeaveScene()
	{
		selected = null;
		foreach (var item in itemList)
		{
			item.Reset();
		}
		itemList.Clear();

		BMPool.Abandon(rolly.gameObject);
	}

	private void OnClickItem(CharacterItem item)
	{
		BMSoundHelper.Play("button_common");

		Data.CharacterItem data = item.Data;
		if (data.record.isCollected)
		{
			RollBackSelected();

			if (rolly.HasAlreadyPutOn(data))
			{
				rolly.Undress(data);
			}
			else
			{
				rolly.ChangeCloth(data);
			}
			rolly.SaveCurrentWearing();
		}
		else if (item == selected)
		{
			if (data.IsBuyable())
			{
				BuyItem(item);
			}
			else
			{
				RollBackSelected();
			}
		}
		else
		{
			RollBackSelected();

			rolly.ChangeCloth(data);
			item.Select();
			selected = item;
		}

		UpdateCheckMarks();
	}

	/// <summary>
	/// The item tried on is taken off, and what was saved for its place comes back.
	/// </summary>
	private void RollBackSelected()
	{
		if (selected == null) return;

		rolly.RollBack(selected.Data);
		selected.UnSelect();
		selected = null;
	}

	/// <summary>
	/// The item tried on becomes the player's and stays on; without the coins the store opens.
	/// </summary>
	private void BuyItem(CharacterItem item)
	{
		Data.CharacterItem data = item.Data;
		if (!CoinManager.HasEnoughCoin(data.price))
		{
			Scene.ShowPopup("StorePopup");
			return;
		}

		CoinManager.Use(data.price, "Character_" + data.name);
		data.record.isCollected = true;
		data.SaveContext();

		item.UnSelect();
		selected = null;
		rolly.SaveCurrentWearing();
	}

	private void UpdateCheckMarks()
	{
		foreach (var item in itemList)
		{
			item.SetChecked(item.Data.record.isCollected && rolly.HasAlreadyPutOn(item.Data));
		}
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
