/*
 * Draws one day cell of a daily-challenge month calendar and reports taps on it. SetData binds the
 * cell to a month and day index and loads that day's level from the daily pack. The cell then
 * shows either the day number or, once the level is cleared, the earned stars. Colours and tap
 * handling compare the cell with DailyGameManager's current month and today's day of the month, so
 * future days are dimmed and ignore taps. Select and Unselect switch the highlight, and Release
 * drops the tap listener before passing the object to BMPool.Abandon.
 */
using UnityEngine;
using Data;
using PriveLio;
using PriveLio.Diagnostics;
using System;

public class DayItem : BMRecycler
{
    [SerializeField] tk2dBaseSprite bg;

    [SerializeField] GameObject starRoot;
    [SerializeField] tk2dBaseSprite[] stars;

    [SerializeField] tk2dTextMesh dayText;

    public bool IsSelected { get; private set; }

    public Action<DayItem> onClickDay;

    private DailyPack pack;
    private Data.Level level;

    private int monthIndex;
    private int dayIndex;

    public Data.Level Level
    {
        get { return level; }
    }

    public int MonthIndex
    {
        get { return monthIndex; }
    }

    public int DayIndex
    {
        get { return dayIndex; }
    }

    /// <summary>
    /// Color32 channels run from 0 to 255 and convert to Color's 0 to 1 range. The alpha of
    /// TEXT_NORMAL and BG_NORMAL is overwritten by SetFontColor and SetBGColor.
    /// </summary>
    private Color TEXT_NORMAL = new Color32(134, 96, 49, 255);
    private Color TEXT_TODAY = new Color32(48, 158, 0, 255);
    private Color BG_NORMAL = new Color32(119, 77, 18, 38);
    private Color BG_SELECT = new Color32(255, 247, 178, 179);

    public void SetData(int _monthIndex, int _dayIndex)
    {
        IsSelected = false;

        monthIndex = _monthIndex;
        dayIndex = _dayIndex;

        Debugger.Assert(monthIndex < DataContainer<Root>.Data.dailyPacks.Length,
            "DayItem.Init - monthIndex is wrong");

        pack = DataContainer<Root>.Data.dailyPacks[monthIndex];

        Debugger.Assert(dayIndex < pack.levels.Length,
            "DayItem.Init - dayIndex is wrong");

        level = pack.levels[dayIndex];

        SetUI();
    }

    public void Release()
    {
        if (onClickDay != null)
        {
            // Cleared so that a reused cell cannot call a listener from its previous use.
            onClickDay = null;
        }

        BMPool.Abandon(gameObject);
    }

    public void Select()
    {
        IsSelected = true;

        // Select keeps the current text colour but forces full alpha, so a dimmed date becomes
        // fully visible while highlighted; Unselect recomputes both the text and background
        // colours.
        Color c = dayText.color;
        c.a = 1f;
        dayText.color = c;
        bg.color = BG_SELECT;
    }

    public void Unselect()
    {
        IsSelected = false;

        SetBGColor();
        SetFontColor();
    }

    private void SetUI()
    {
        Debugger.Assert(pack != null,
            "DayItem.SetUI - pack is null");

        Debugger.Assert(level != null,
            "DayItem.SetUI - level is null");

        SetBGColor();

        // Any clear, even a single one, replaces the day number with stars.
        if (level.record.clearCount > 0)
        {
            dayText.gameObject.SetActive(false);
            starRoot.gameObject.SetActive(true);

            SetStars();
        }
        else
        {
            dayText.gameObject.SetActive(true);
            starRoot.gameObject.SetActive(false);

            dayText.text = (dayIndex + 1).ToString();
            SetFontColor();
        }
    }

    private void SetFontColor()
    {
        Color c = TEXT_NORMAL;

        int currentDailyMonth = DailyGameManager.GetCurrentDailyMonth();

        // Day numbers are 1-based (dayIndex + 1) and are compared with today's day of the month.
        // For example, if today is the 14th of the current month, dayIndex 13 gets TEXT_TODAY,
        // dayIndex 14 is at half alpha and dayIndex 12 is fully opaque. Months after the current
        // one are at half alpha; earlier months are opaque.
        if (monthIndex > currentDailyMonth)
        {
            c.a = 0.5f;
        }
        else if (monthIndex == currentDailyMonth)
        {
            if (dayIndex + 1 > CommonFunc.Today.Day)
            {
                c.a = 0.5f;
            }
            else if (dayIndex + 1 == CommonFunc.Today.Day)
            {
                c = TEXT_TODAY;
            }
            else
            {
                c.a = 1f;
            }
        }
        else
        {
            c.a = 1f;
        }

        dayText.color = c;
    }

    private void SetBGColor()
    {
        Color c = BG_NORMAL;

        int currentDailyMonth = DailyGameManager.GetCurrentDailyMonth();

        // The background is invisible (alpha 0) for days after today and faint (alpha 0.15) for
        // today and earlier.
        if (monthIndex > currentDailyMonth)
        {
            c.a = 0f;
        }
        else if (monthIndex == currentDailyMonth)
        {
            if (dayIndex + 1 > CommonFunc.Today.Day)
            {
                c.a = 0f;
            }
            else
            {
                c.a = 0.15f;
            }
        }
        else
        {
            c.a = 0.15f;
        }

        bg.color = c;
    }

    private void SetStars()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            // The first earnedStar stars are filled. With three stars and earnedStar 2, the
            // sprites are star_daily_n, star_daily_n, star_daily_d.
            if (i < level.record.earnedStar)
            {
                stars[i].SetSprite("star_daily_n");
            }
            else
            {
                stars[i].SetSprite("star_daily_d");
            }
        }
    }

    private void OnClickDay(tk2dUIItem item)
    {
        // current daily month를 벗어난 경우

        int currentDailyMonth = DailyGameManager.GetCurrentDailyMonth();

        // Uses the same future-day rule as the colours, so only days up to today in the current
        // month, and all days of earlier months, reach the listener.
        if (monthIndex > currentDailyMonth)
        {
            return;
        }

        if (monthIndex == currentDailyMonth)
        {
            if (dayIndex + 1 > CommonFunc.Today.Day)
            {
                return;
            }
        }

        if (onClickDay != null)
        {
            onClickDay(this);
        }
    }
}
