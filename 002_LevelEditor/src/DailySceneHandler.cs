using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Data;

/// <summary>
/// The daily game's calendar: a DayItem for each day of a month's daily pack (a day without a
/// level has none), laid out by weekday, and the month's three rewards. Entered with PrevScene.PACKAGE it shows this month with today
/// picked; after a daily board, with object[] { PrevScene.PLAY, int month, int day }, it shows that
/// month with that day picked. The picked day's board is played in PlayScene; back leaves for the
/// package list, however the calendar was entered.
/// </summary>
public class DailySceneHandler : MonoBehaviour, IGameScene
{
	/// <summary>The scene the calendar was entered from.</summary>
	public enum PrevScene
	{
		PACKAGE,
		PLAY,
	}

	[SerializeField] private Camera cam;
	[SerializeField] private GameObject curtain;
	[SerializeField] private tk2dTextMesh monthText;
	[SerializeField] private GameObject calendar;
	[SerializeField] private DailyGameRewardItem[] rewardItems;

	private int monthIndex;
	private DayItem selectedDay;
	private List<DayItem> dayList = new List<DayItem>();

	private const float DAY_GAP_X = 0.85f;
	private const float DAY_GAP_Y = 0.85f;

	public void DoDataExchange()
	{

	}

	public void OnEnterScene(object param)
	{
		if (!BMSoundHelper.IsPlaying("bgm_main"))
		{
			BMSoundHelper.PlayBGM("bgm_main");
		}

		int dayIndex;
		if (param is object[])
		{
			object[] args = (object[])param;
			monthIndex = (int)args[1];
			dayIndex = (int)args[2];
		}
		else
		{
			monthIndex = DailyGameManager.GetCurrentDailyMonth();
			dayIndex = CommonFunc.Today.Day - 1;
		}

		// A month past the data has no pack: no days to play and no rewards.
		DailyPack pack = null;
		if (monthIndex < DataContainer<Root>.Data.dailyPacks.Length)
		{
			pack = DataContainer<Root>.Data.dailyPacks[monthIndex];
		}

		SetupCalendar(pack, dayIndex);

		for (int i = 0; i < rewardItems.Length; i++)
		{
			rewardItems[i].gameObject.SetActive(pack != null);
			if (pack != null)
			{
				rewardItems[i].Init(pack, i);
			}
		}
	}

	public void OnLeaveScene()
	{
		foreach (var item in dayList)
		{
			item.Release();
		}
		dayList.Clear();
		selectedDay = null;
	}

	/// <summary>
	/// One cell a day of the month that has a level, in rows of a week from Sunday; the given day
	/// is picked if it has one.
	/// </summary>
	private void SetupCalendar(DailyPack pack, int dayIndex)
	{
		System.DateTime month = DailyGameManager.GetDailyMonthDateTime(monthIndex);
		monthText.text = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month.Month);

		int firstColumn = (int)month.DayOfWeek;
		int days = pack == null ? 0 : System.Math.Min(DailyGameManager.GetDaysInTargetMonth(monthIndex), pack.levels.Length);
		for (int i = 0; i < days; i++)
		{
			DayItem item = BMPool.GetItem("DayItem", calendar.transform).GetComponent<DayItem>();
			item.SetData(monthIndex, i);
			item.onClickDay = OnClickDay;

			int cell = firstColumn + i;
			item.transform.localPosition = new Vector3((cell % 7 - 3) * DAY_GAP_X, -(cell / 7) * DAY_GAP_Y, -0.1f);
			dayList.Add(item);
		}

		if (dayIndex < dayList.Count)
		{
			SelectDay(dayList[dayIndex]);
		}
	}

	private void SelectDay(DayItem item)
	{
		if (selectedDay != null)
		{
			selectedDay.Unselect();
		}

		selectedDay = item;
		selectedDay.Select();
	}

	/// <summary>
	/// DayItem calls this only for today and the days before it.
	/// </summary>
	private void OnClickDay(DayItem item)
	{
		BMSoundHelper.Play("button_common");
		SelectDay(item);
	}

	/// <summary>
	/// Plays the picked day's board; playing needs a heart, and with none HeartPopup opens.
	/// </summary>
	private void OnClickPlay(tk2dUIItem item)
	{
		if (item.IsPressed) return;
		if (Scene.IsPopupShowing) return;
		if (selectedDay == null) return;

		BMSoundHelper.Play("button_common");
		if (!HeartManager.HasRemainHeart())
		{
			Scene.ShowPopup("HeartPopup", "Level");
			return;
		}

		Scene.ChangeTo("PlayScene", new object[] { selectedDay.MonthIndex, selectedDay.DayIndex, true });
	}

	private void OnClickHelp(tk2dUIItem item)
	{
		if (item.IsPressed) return;
		if (Scene.IsPopupShowing) return;

		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("DailyGameHelpPopup");
	}

	// Sent by the menu bar's back button, which plays the click sound.
	private void OnClickBack()
	{
		OnEscape();
	}

	private void OnEscape()
	{
		Scene.ChangeTo("PackageScene");
	}
}
