/// <summary>
/// Defines two quests for levels of package 5, placed in group 6 at Index 2 and 3. Each quest is
/// achieved once its level's stored clear count is above zero, shown as "1/1" or "0/1". While
/// tracked, a handler on the static ClearPopupHandler.onClearedLevel event sets State to achieved
/// on the first recorded clear of the matching level. BeginTracking and EndTracking must be called
/// in pairs. ID is built with string.Format, which gives "Clear", then the package id, then the
/// one-based level number.
/// </summary>
public class ClearTropicalForest16 : MahjongQuest
{
    /// <summary>
    /// Zero-based package index, matched against Level.PackNumber in OnClearedLevel.
    /// </summary>
    const int PACKAGE = 5;
    /// <summary>
    /// LV_INDEX 15 is the sixteenth level, hence the 16 in Description and ID.
    /// </summary>
    const int LV_INDEX = 15;
    public override int GroupIndex { get { return 6; } }
    public override int Index { get { return 2; } }
    public override string Title { get { return "I\'m scary, right?"; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 16, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The format places "Clear", then the package id, then "16" with nothing between them.
            return string.Format("{0}{1}{2}", "Clear", packageId, 16);
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE >= 0);
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX >= 0);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX < DataContainer<Data.Root>.Data.packages[PACKAGE].levels.Length);
            Data.Level.Record levelRecord = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX].record;

            // Any clear count above zero counts, including clears made before tracking started.
            return levelRecord.clearCount > 0;
        }
    }

    public override void BeginTracking()
    {
        // Each call adds another handler copy to the static event, so repeated calls without
        // EndTracking make OnClearedLevel run more than once per clear.
        ClearPopupHandler.onClearedLevel += OnClearedLevel;
    }

    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= OnClearedLevel;
    }

    public override string GetProgress()
    {
        int currentValue = IsAchieved ? 1 : 0;
        int maximum = 1;

        return string.Format("{0}/{1}", currentValue, maximum);
    }

    void OnAchieved()
    {
        State = PriveLio.Quest.STATE.ACHIEVED;
    }

    void OnClearedLevel(Level level)
    {
        Data.Level clearedData = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // Passes only on the first recorded clear of index 15 (count 1); later clears are ignored.
        if (clearedData.record.clearCount == 1)
        {
            if (level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
            }
        }
    }
}

/// <summary>
/// Same scheme for package 5, LV_INDEX 26, which is shown as level 27; group 6, Index 3.
/// </summary>
public class ClearTropicalForest27 : MahjongQuest
{
    const int PACKAGE = 5;
    const int LV_INDEX = 26;
    public override int GroupIndex { get { return 6; } }
    public override int Index { get { return 3; } }
    public override string Title { get { return "A Little Fluffy Poodle"; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 27, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID ends in "27", one more than LV_INDEX.
            return string.Format("{0}{1}{2}", "Clear", packageId, 27);
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE >= 0);
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX >= 0);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX < DataContainer<Data.Root>.Data.packages[PACKAGE].levels.Length);
            Data.Level.Record levelRecord = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX].record;

            // True once level index 26 has any recorded clear.
            return levelRecord.clearCount > 0;
        }
    }

    public override void BeginTracking()
    {
        ClearPopupHandler.onClearedLevel += OnClearedLevel;
    }

    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= OnClearedLevel;
    }

    public override string GetProgress()
    {
        int currentValue = IsAchieved ? 1 : 0;
        int maximum = 1;

        return string.Format("{0}/{1}", currentValue, maximum);
    }

    void OnAchieved()
    {
        State = PriveLio.Quest.STATE.ACHIEVED;
    }

    void OnClearedLevel(Level level)
    {
        Data.Level clearedData = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // Only the first recorded clear of index 26 passes this test.
        if (clearedData.record.clearCount == 1)
        {
            // A clear of any other pack or level fails here even when index 26's count is 1.
            if (level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
            }
        }
    }
}
