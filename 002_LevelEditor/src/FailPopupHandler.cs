/*
 * Shows the level-failed popup. OnEnterPopup takes an object[] holding the Level and a daily-pack
 * flag, looks up that level's data, sets the title and decides which of the retry, ad and free
 * buttons to show. It then builds the mission items through SetMissions. Mission items come from a
 * pool and are kept in missionItems, so the next entry can abandon them before placing new ones.
 * Each button closes the popup with a result string (Close, Replay, DailyAd, DailyFree) and
 * returns early while Scene.IsPopupShowing is true.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

public class FailPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	[SerializeField]
	private tk2dTextMesh lvNumTitle;

	[SerializeField]
	private Transform missionItemRoot;

	[SerializeField]
	private GameObject retryBtn;

	[SerializeField]
	private GameObject adBtn;

	[SerializeField]
	private GameObject freeBtn;

	/// <summary>
	/// Items placed on the last entry; SetMissions abandons and clears them before placing new
	/// ones, so pooled items do not pile up across entries.
	/// </summary>
	private List<MissionItem> missionItems = new List<MissionItem>();

	public void DoDataExchange() {
	}

	public void OnEnterPopup(object param) {
		BMSoundHelper.StopBGM(0, true, 0.5f);

		BMSoundHelper.Play("popup_in");
		BMSoundHelper.Play("popup_fail");

		// Without an object[] param nothing below runs, so the title, buttons and missions keep
		// whatever the last entry set.
		if (param != null && param is object[]) {
			object[] args = (object[])param;
			Level level = (Level)args[0];
			bool isDailyPack = (bool)args[1];

			Data.Level lvData;
			if (isDailyPack == true) {
				Data.DailyPack pkData = DataContainer<Data.Root>.Data.dailyPacks[level.PackNumber];
				lvData = pkData.levels[level.LevelNumber];

				DateTime daily_datetime = DailyGameManager.GetDailyMonthDateTime(level.PackNumber);
				int month = daily_datetime.Month;

				// Daily titles are the current culture's month name plus the 1-based day. For
				// example, month 3 and LevelNumber 4 give "March 5" in English.
				lvNumTitle.text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month) + " " + (level.LevelNumber + 1);

				// 버튼 상태 설정
				bool isTodayBoard = (level.PackNumber == DailyGameManager.GetCurrentDailyMonth() && level.LevelNumber + 1 == CommonFunc.Today.Day);
				// A level counts as played once its record has at least one clear.
				bool isNormalPlayed = lvData.record.clearCount > 0;

				// Today's board or an already cleared level gets a plain retry. Otherwise retry is
				// hidden, and the ad button shows if a video can be played, else the free button.
				if (isTodayBoard == true) {
					retryBtn.SetActive(true);
					adBtn.SetActive(false);
					freeBtn.SetActive(false);
				}
				else if (isNormalPlayed == true) {
					retryBtn.SetActive(true);
					adBtn.SetActive(false);
					freeBtn.SetActive(false);
				}
				else {
					retryBtn.SetActive(false);

					if (PriveLio.Context.AdManager.IsPossibleToShowVideo() == true) {
						DWATTHelper.logEvent("RewardAds", "FailPopup", "Show");

						adBtn.SetActive(true);
						freeBtn.SetActive(false);
					}
					else {
						DWATTHelper.logEvent("RewardAds", "FailPopup", "RequestFail");

						adBtn.SetActive(false);
						freeBtn.SetActive(true);
					}
				}
			}
			else {
				// Normal packs always offer retry only; the ad and free buttons appear only for
				// daily packs.
				Data.Package pkData = DataContainer<Data.Root>.Data.packages[level.PackNumber];
				lvData = pkData.levels[level.LevelNumber];

				lvNumTitle.text = "Level " + (level.LevelNumber + 1);

				retryBtn.SetActive(true);
				adBtn.SetActive(false);
				freeBtn.SetActive(false);
			}

			// 미션 설정
			if (lvData.missionTypes != null) {
				// Types and amounts are read index by index, so amounts must be at least as long
				// as types.
				SetMissions(lvData.missionTypes, lvData.missionAmounts);
			}
			else {
				// A level without mission data has one CLEAR mission of all its tiles, as Level gives it.
				SetMissions(new int[1], new int[] { lvData.tiles.Length });
			}
		}
	}

	/// <summary>
	/// Places one pooled MissionItem per mission type under missionItemRoot. The position table has
	/// two slots, so types may hold at most two entries: one mission sits at x 0, two sit at x -1.5
	/// and 1.5.
	/// </summary>
	private void SetMissions(int[] types, int[] amounts) {
		if (missionItems.Count > 0) {
			foreach (MissionItem item in missionItems) {
				item.Abandon();
			}
			missionItems.Clear();
		}

		Vector3[] position = new Vector3[2] {
			new Vector3(-1.5f, 0.0f, -1f),
			new Vector3(1.5f, 0.0f, -1f)
		};

		if (types.Length == 1) {
			position[0].x = 0f;
		}

		for (int i = 0; i < types.Length; i++) {
			// Each type int is cast straight to Mission.MType.
			Mission info = new Mission((Mission.MType)types[i], amounts[i]);

			var go = BMPool.GetItem("MissionItem", missionItemRoot);
			MissionItem item = go.GetComponent<MissionItem>();
			item.Init(info, MissionItem.ItemType.FAIL);
			item.transform.localPosition = position[i];
			// Scale is set to 1 whatever the pooled item carried.
			item.transform.localScale = new Vector3(1f, 1f, 1f);

			missionItems.Add(item);
		}
	}

	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}

	private void OnEscape() {
		Scene.ClosePopup("FailPopup", "Close");
	}

	private void OnClickClose() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("FailPopup", "Close");
	}

	private void OnClickReplay() {
		if (Scene.IsPopupShowing == true) return;
		BMSoundHelper.Play("button_common");

		// Replay needs a heart. With none, the heart popup opens in its Level mode and this popup
		// stays open.
		if (HeartManager.HasRemainHeart() == true) {
			Scene.ClosePopup("FailPopup", "Replay");
		}
		else {
			Scene.ShowPopup("HeartPopup", "Level", null);
		}
	}

	// 광고
	private void OnClickAdBtn(tk2dUIItem item) {
		if (Scene.IsPopupShowing == true) return;
		// Ignores the call while the button is still held down.
		if (item.IsPressed == true) return;

		BMSoundHelper.Play("button_common");

		DWATTHelper.logEvent("RewardAds", "FailPopup", "Click");

		// Only the result string is passed; this popup plays no video itself.
		Scene.ClosePopup("FailPopup", "DailyAd");
	}

	// 무료패스
	private void OnClickFreeBtn(tk2dUIItem item) {
		if (Scene.IsPopupShowing == true) return;
		if (item.IsPressed == true) return;

		BMSoundHelper.Play("button_common");

		Scene.ClosePopup("FailPopup", "DailyFree");
	}
}
