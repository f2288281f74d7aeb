/*
 * Maps calendar dates to daily-challenge month indices counted from a fixed start month, with one
 * daily pack per month and one level per day of that month. The static methods forward to the
 * singleton instance, and CommonFunc.Today supplies the current date.
 */
using PriveLio;
using Data;
using System;
using System.Globalization;

public class DailyGameManager : SingletonMonoBehaviour<DailyGameManager>
{
    private static DateTime DAILY_START_DATE = new DateTime(2018, 8, 1);
    private System.Globalization.Calendar calendar = new GregorianCalendar();

    public static bool IsTodayGameCleared()
    {
        return Instance.IsTodayGameClearedInternal();
    }

    public static int GetDaysInTargetMonth(int index)
    {
        return Instance.GetDaysInTargetMonthInternal(index);
    }

    public static int GetMonthIndexByDate(System.DateTime target)
    {
        return Instance.GetMonthIndexByDateInternal(target);
    }

    public static System.DateTime GetDailyMonthDateTime(int month)
    {
        return Instance.GetDailyMonth(month);
    }

    public static int GetCurrentDailyMonth()
    {
        return Instance.GetCurrentMonthIndex();
    }

    public static bool IsDailyGameAvailable()
    {
        // Before the start date the daily mode is unavailable.
        return (CommonFunc.Today >= DAILY_START_DATE);
    }

    public bool IsTodayGameClearedInternal()
    {
        int index = GetCurrentMonthIndex();
        // A month with no pack, and below that a day with no level, both report the day as
        // cleared.
        if (index >= DataContainer<Root>.Data.dailyPacks.Length)
        {
            return true;
        }

        DailyPack pack = DataContainer<Root>.Data.dailyPacks[index];

        // Days are 1-based, so the 15th uses level index 14.
        int dindex = CommonFunc.Today.Day - 1;
        if (dindex >= pack.levels.Length)
        {
            return true;
        }

        Data.Level l = pack.levels[dindex];

        return (l.record.clearCount > 0);
    }

    public int GetDaysInTargetMonthInternal(int month)
    {
        DateTime target = GetDailyMonth(month);

        return calendar.GetDaysInMonth(target.Year, target.Month);
    }

    public DateTime GetDailyMonth(int month)
    {
        // Index 0 is the start month itself. Index n lies n calendar months later.
        return calendar.AddMonths(DAILY_START_DATE, month);
    }

    public int GetCurrentMonthIndex()
    {
        // Index = year difference × 12 + month difference. Example: one year later but two months
        // earlier in the year gives 12 − 2 = 10. Dates before the start clamp to 0.
        int curMonth = (CommonFunc.Today.Year - DAILY_START_DATE.Year) * 12 + CommonFunc.Today.Month - DAILY_START_DATE.Month;
        curMonth = curMonth < 0 ? 0 : curMonth;

        return curMonth;
    }

    public int GetMonthIndexByDateInternal(System.DateTime target)
    {
        // Uses the same formula as GetCurrentMonthIndex but for any date, which makes it the
        // inverse of GetDailyMonth for dates on or after the start.
        int targetMonth = (target.Year - DAILY_START_DATE.Year) * 12 + target.Month - DAILY_START_DATE.Month;
        targetMonth = targetMonth < 0 ? 0 : targetMonth;

        return targetMonth;
    }
}
