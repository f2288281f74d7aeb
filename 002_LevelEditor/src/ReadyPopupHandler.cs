using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Shows a level before it is played: its number, the stars earned on it and its missions. Closes
/// with "Play" or "Cancel"; playing needs a heart, and with none HeartPopup opens over this popup.
/// </summary>
public class ReadyPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dTextMesh lvNumTitle;

	[SerializeField]
	private tk2dSprite star1, star2, star3;

	[SerializeField]
	private Transform missionItemRoot;

	private List<MissionItem> missionItems = new List<MissionItem>();

	public void DoDataExchange() {
	}

	/// <summary>
	/// param must be object[] { int pack, int level, bool }; the bool (true when PlayScene offers the
	/// next level) is not read here.
	/// </summary>
	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");

		object[] args = (object[])param;
		int levelNum = (int)args[1];
		Data.Level lvData = DataContainer<Data.Root>.Data.packages[(int)args[0]].levels[levelNum];

		lvNumTitle.text = "Level " + (levelNum + 1);

		int earnedStar = lvData.record.earnedStar;
		star1.SetSprite(earnedStar >= 1 ? "star_ui" : "star_ui_d");
		star2.SetSprite(earnedStar >= 2 ? "star_ui" : "star_ui_d");
		star3.SetSprite(earnedStar >= 3 ? "star_ui" : "star_ui_d");

		// A level without missions is played as one CLEAR mission of all its tiles (see Level).
		if (lvData.missionTypes != null) {
			SetMissions(lvData.missionTypes, lvData.missionAmounts);
		}
		else {
			SetMissions(new int[1], new int[] { lvData.tiles.Length });
		}
	}

	/// <summary>
	/// types and amounts are read in parallel, at most two missions, one per slot in position.
	/// </summary>
	private void SetMissions(int[] types, int[] amounts) {
		Vector3[] position = new Vector3[2] {
			new Vector3(-1.5f, 0.0f, -1f),
			new Vector3(1.5f, 0.0f, -1f)
		};

		if (types.Length == 1) {
			position[0].x = 0f;
		}

		for (int i = 0; i < types.Length; i++) {
			Mission info = new Mission((Mission.MType)types[i], amounts[i]);

			MissionItem item = BMPool.GetItem("MissionItem", missionItemRoot).GetComponent<MissionItem>();
			item.Init(info, MissionItem.ItemType.READY);
			item.transform.localPosition = position[i];

			missionItems.Add(item);
		}
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");

		// The missions go back to the pool, their update events unsubscribed.
		foreach (MissionItem item in missionItems) {
			item.Abandon();
		}
		missionItems.Clear();
	}

	private void OnEscape() {
		Scene.ClosePopup("ReadyPopup", "Cancel");
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("ReadyPopup", "Cancel");
	}

	private void OnClickPlay() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		if (HeartManager.HasRemainHeart() == true) {
			Scene.ClosePopup("ReadyPopup", "Play");
		}
		else {
			Scene.ShowPopup("HeartPopup", "Level");
		}
	}
}
