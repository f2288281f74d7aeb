/// <summary>
/// Defines six quests for levels of package 4, placed in group 5 at Index 0 to 5. Each quest counts
/// as achieved once its level's stored clear count is above zero and shows that as "1/1" or "0/1".
/// While the quest is tracked, a handler on the static ClearPopupHandler.onClearedLevel event sets
/// State to achieved on the first recorded clear of the matching level. BeginTracking and
/// EndTracking add and remove that handler and must be called in pairs. Each class stores a
/// zero-based level index, while its Description and ID use the one-based number.
/// </summary>
public class ClearFireflyForest5 : MahjongQuest
{
    /// <summary>
    /// Zero-based package index, used both to index Data.packages and to match Level.PackNumber.
    /// </summary>
    const int PACKAGE = 4;
    /// <summary>
    /// LV_INDEX 4 is the fifth level, which is why Description and ID use 5.
    /// </summary>
    const int LV_INDEX = 4;
    /// <summary>
    /// Group 5, first entry.
    /// </summary>
    public override int GroupIndex { get { return 5; } }
    public override int Index { get { return 0; } }
    public override string Title { get { return "Love is an Open Door~"; } }
    public override string Description
    {
        get
        {
            // Looked up on every read, so the description uses the package's current display name.
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 5, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // Gives "Clear", then the package id, then "5". A changed package id in data yields a
            // different ID.
            return "Clear" + packageId + 5;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            // Checks both indexes against the loaded arrays before indexing; what happens on
            // failure is up to PriveLio's Debugger.
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE >= 0);
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX >= 0);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX < DataContainer<Data.Root>.Data.packages[PACKAGE].levels.Length);
            Data.Level.Record levelRecord = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX].record;

            // Any clear count above zero means done, including clears made before tracking began.
            return levelRecord.clearCount > 0;
        }
    }

    public override void BeginTracking()
    {
        // Subscribes to a static event. Repeated calls stack copies of the handler, and each copy
        // runs on every clear.
        ClearPopupHandler.onClearedLevel += OnClearedLevel;
    }

    public override void EndTracking()
    {
        // Removes one copy of the handler. Skipping this leaves the quest referenced by the static
        // event and still receiving clears.
        ClearPopupHandler.onClearedLevel -= OnClearedLevel;
    }

    public override string GetProgress()
    {
        // 1 when achieved, else 0, over a fixed maximum of 1.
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
        // Indexes the tracked level's record directly, with no bounds asserts here.
        Data.Level clearedData = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // The test passes only on the first recorded clear (count 1). This relies on the record
        // already including the clear being reported; later counts such as 2 or 3 do nothing.
        if (clearedData.record.clearCount == 1)
        {
            // LevelNumber is matched to the zero-based LV_INDEX.
            if (level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
            }
        }
    }
}

/// <summary>
/// Same scheme for package 4, LV_INDEX 9, which is shown as level 10; group 5, Index 1.
/// </summary>
public class ClearFireflyForest10 : MahjongQuest
{
    const int PACKAGE = 4;
    const int LV_INDEX = 9;
    public override int GroupIndex { get { return 5; } }
    public override int Index { get { return 1; } }
    public override string Title { get { return "Fly like a Butterfly."; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            // 10 is LV_INDEX plus one.
            return string.Format("Clear level {0} in {1}.", 10, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID ends in "10", the one-based number.
            return "Clear" + packageId + 10;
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

            // True once level index 9 has any recorded clear.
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
        // Example: the first clear of index 9 gives count 1 and sets State; the next clear gives 2
        // and is ignored.
        if (clearedData.record.clearCount == 1)
        {
            // A clear of any other level fails here even when index 9's count is 1.
            if (level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
            }
        }
    }
}

/// <summary>
/// Same scheme for package 4, LV_INDEX 16, which is shown as level 17; group 5, Index 2.
/// </summary>
public class ClearFireflyForest17 : MahjongQuest
{
    const int PACKAGE = 4;
    const int LV_INDEX = 16;
    public override int GroupIndex { get { return 5; } }
    public override int Index { get { return 2; } }
    public override string Title { get { return "Feel the Moon."; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 17, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID uses 17, one more than LV_INDEX.
            return "Clear" + packageId + 17;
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

            // True once level index 16 has a recorded clear.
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
        // Only the first recorded clear of index 16 passes.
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
/// Same scheme for package 4, LV_INDEX 20, which is shown as level 21; group 5, Index 3.
/// </summary>
public class ClearFireflyForest21 : MahjongQuest
{
    const int PACKAGE = 4;
    const int LV_INDEX = 20;
    public override int GroupIndex { get { return 5; } }
    public override int Index { get { return 3; } }
    /// <summary>
    /// \' is an escaped apostrophe; the title shows a plain '.
    /// </summary>
    public override string Title { get { return "Let\'s go on a Voyage!"; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 21, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID ends in "21".
            return "Clear" + packageId + 21;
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

            // True once level index 20 has any recorded clear.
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
        // Only the first recorded clear of index 20 passes this test.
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
/// Same scheme for package 4, LV_INDEX 44, which is shown as level 45; group 5, Index 4.
/// </summary>
public class ClearFireflyForest45 : MahjongQuest
{
    const int PACKAGE = 4;
    const int LV_INDEX = 44;
    public override int GroupIndex { get { return 5; } }
    public override int Index { get { return 4; } }
    public override string Title { get { return "Dance at the Ballet!"; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 45, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID uses the one-based 45.
            return "Clear" + packageId + 45;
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

            // True once level index 44 has a recorded clear.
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
        // Only the first recorded clear of index 44 passes; replays leave State unchanged.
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
/// Same scheme for package 4, LV_INDEX 49, which is shown as level 50; group 5, Index 5.
/// </summary>
public class ClearFireflyForest50 : MahjongQuest
{
    const int PACKAGE = 4;
    const int LV_INDEX = 49;
    public override int GroupIndex { get { return 5; } }
    public override int Index { get { return 5; } }
    public override string Title { get { return "Merry Christmas!"; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 50, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID ends in "50", one more than LV_INDEX.
            return "Clear" + packageId + 50;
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

            // True once level index 49 has any recorded clear.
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
        // Only the first recorded clear of index 49 passes this test.
        if (clearedData.record.clearCount == 1)
        {
            // Both the pack and the level must match, so clears elsewhere do not set State.
            if (level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
            }
        }
    }
}
