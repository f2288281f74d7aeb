using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PriveLio;
using Data;

/// <summary>
/// The collection: a CollectionSceneItem per package, with the collectables its prize boxes gave
/// and the wardrobe item they earn, and the goals of the packages, an AchievementItem per quest.
/// A completed package's reward is claimed here; help opens CollectionHelpPopup; back returns to
/// the package list.
/// </summary>
public class CollectionSceneHandler : MonoBehaviour, IGameScene
{
	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	[SerializeField] private Transform collectionRoot;
	[SerializeField] private Transform achievementRoot;

	private List<CollectionSceneItem> collectionItems = new List<CollectionSceneItem>();
	private List<AchievementItem> achievementItems = new List<AchievementItem>();

	private const float COLLECTION_GAP_Y = 4.5f;
	private const float ACHIEVEMENT_GAP_Y = 1.6f;

	public void DoDataExchange()
	{

	}

	public void OnEnterScene(object param)
	{
		if (!BMSoundHelper.IsPlaying("bgm_main"))
		{
			BMSoundHelper.PlayBGM("bgm_main");
		}

		for (int i = 0; i < DataContainer<Root>.Data.packages.Length; i++)
		{
			CollectionSceneItem item = BMPool.GetItem("CollectionSceneItem", collectionRoot).GetComponent<CollectionSceneItem>();
			item.Init(i);
			item.onClickClaim = OnClickClaim;
			item.transform.localPosition = new Vector3(0f, -i * COLLECTION_GAP_Y, -0.1f);
			collectionItems.Add(item);
		}

		// The goals by package (a quest's group), each package's in their own order.
		List<MahjongQuest> quests = QuestManager.Quests.Cast<MahjongQuest>().OrderBy(q => q.GroupIndex).ThenBy(q => q.Index).ToList();
		for (int i = 0; i < quests.Count; i++)
		{
			AchievementItem item = BMPool.GetItem("AchievementItem", achievementRoot).GetComponent<AchievementItem>();
			item.Init(quests[i]);
			item.transform.localPosition = new Vector3(0f, -i * ACHIEVEMENT_GAP_Y, -0.1f);
			achievementItems.Add(item);
		}
	}

	public void OnLeaveScene()
	{
		foreach (var item in collectionItems)
		{
			item.onClickClaim = null;
			BMPool.Abandon(item.gameObject);
		}
		collectionItems.Clear();

		foreach (var item in achievementItems)
		{
			BMPool.Abandon(item.gameObject);
		}
		achievementItems.Clear();
	}

	/// <summary>
	/// The reward is the wardrobe item the package's theme names: it becomes the player's, and the
	/// package keeps that its reward was received, as the package list's badge reads it.
	/// </summary>
	private void OnClickClaim(CollectionSceneItem item)
	{
		BMSoundHelper.Play("button_common");

		item.TargetReward.record.isCollected = true;
		item.TargetReward.SaveContext();

		Package pack = DataContainer<Root>.Data.packages[item.PackIndex];
		pack.record.hasRewardReceived = true;
		pack.SaveContext();

		item.PlayClaimEffect();
		item.UpdateItem();
	}

	private void OnClickHelp(tk2dUIItem item)
	{
		if (item.IsPressed) return;
		if (Scene.IsPopupShowing) return;

		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("CollectionHelpPopup");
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
