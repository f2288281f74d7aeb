/// <summary>
/// Defines five quests, each tied to one level of package 3. Each quest reports progress from that
/// level's saved clear record and, while tracked, listens for level clears so it can set its State
/// to achieved. BeginTracking attaches a handler to the static ClearPopupHandler.onClearedLevel
/// event and EndTracking detaches it, so the two calls must come in pairs. IsAchieved reads the
/// stored record through DataContainer&lt;Data.Root&gt;.Data, while OnClearedLevel reacts only to
/// the first recorded clear of its level. The classes differ only in level index, title, Index and
/// the one-based level number written into Description and ID.
/// </summary>
public class ClearBeachForest7 : MahjongQuest
{
    /// <summary>
    /// Zero-based index into Data.packages. The same value is compared with Level.PackNumber when a
    /// clear event arrives.
    /// </summary>
    const int PACKAGE = 3;
    /// <summary>
    /// Zero-based index into the package's levels array, so 6 is the level the player sees as 7.
    /// The literal 7 in Description and ID must be changed together with this value, or the text
    /// will name a different level from the one tracked.
    /// </summary>
    const int LV_INDEX = 6;
    /// <summary>
    /// GroupIndex and Index give the quest's place in the quest list: group 4, first entry.
    /// </summary>
    public override int GroupIndex { get { return 4; } }
    public override int Index { get { return 0; } }
    /// <summary>
    /// The \n splits the title over two lines wherever it is shown.
    /// </summary>
    public override string Title { get { return "Who is the Fairest of\nthem All?"; } }
    public override string Description
    {
        get
        {
            // The display name is looked up in the loaded data on every read, so the text follows
            // the current package data. With the literal 7 it produces "Clear level 7 in "
            // followed by that name.
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 7, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            // ID is "Clear", then the package id, then the 7 turned into text by string
            // concatenation. Because the id comes from data, a changed package id also changes
            // this ID.
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + packageId + 7;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            // These asserts check PACKAGE and LV_INDEX against the loaded arrays before they are
            // used as indexes. What a failed assert does is up to PriveLio's Debugger.
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE >= 0);
            PriveLio.Diagnostics.Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX >= 0);
            PriveLio.Diagnostics.Debugger.Assert(LV_INDEX < DataContainer<Data.Root>.Data.packages[PACKAGE].levels.Length);
            Data.Level.Record levelRecord = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX].record;

            // Any clear count above zero counts as done, so a level cleared while the quest was
            // not tracking still counts here.
            return levelRecord.clearCount > 0;
        }
    }

    /// <summary>
    /// Adds the handler to a static event. Each call adds another copy, so calling this twice
    /// without EndTracking makes OnClearedLevel run twice for every clear.
    /// </summary>
    public override void BeginTracking()
    {
        ClearPopupHandler.onClearedLevel += OnClearedLevel;
    }

    /// <summary>
    /// Removes one copy of the handler. Without this call the static event keeps a reference to the
    /// quest and keeps invoking it.
    /// </summary>
    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= OnClearedLevel;
    }

    public override string GetProgress()
    {
        // Progress is all or nothing: "1/1" once the level has any clear, otherwise "0/1".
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
        // Reads the stored record of the tracked level, not the record of the level passed in.
        // Unlike IsAchieved, no asserts check these indexes first.
        Data.Level clearedData = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // Acts only when the stored count is exactly 1, which is the first clear. A count of 2 or
        // more leaves State alone, so replays do not set it again. The first clear is detected
        // only if the record has been updated before the event is raised.
        if (clearedData.record.clearCount == 1)
        {
            // Filters out clears of other levels. For example, a clear of pack 3 level 12 can
            // arrive while level 6's count is 1; it passes the count test but fails here.
            if (level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
            }
        }
    }
}

/// <summary>
/// Same scheme for package 3, LV_INDEX 12, which is shown as level 13; second entry in group 4.
/// </summary>
public class ClearBeachForest13 : MahjongQuest
{
    const int PACKAGE = 3;
    const int LV_INDEX = 12;
    public override int GroupIndex { get { return 4; } }
    public override int Index { get { return 1; } }
    public override string Title { get { return "Carrot is good for Eyes!"; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            // 13 is LV_INDEX plus one and must stay in step with it.
            return string.Format("Clear level {0} in {1}.", 13, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID ends in "13", the one-based number, not in the index 12.
            return "Clear" + packageId + 13;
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

            // True once any clear of level index 12 has been recorded, whether or not the quest
            // was tracking at the time.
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
        // Example: the first clear of index 12 makes the count 1 and sets State; a second clear
        // makes it 2 and changes nothing.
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
/// Same scheme for package 3, LV_INDEX 34, which is shown as level 35; third entry in group 4.
/// </summary>
public class ClearBeachForest35 : MahjongQuest
{
    const int PACKAGE = 3;
    const int LV_INDEX = 34;
    public override int GroupIndex { get { return 4; } }
    public override int Index { get { return 2; } }
    public override string Title { get { return "The Key is in your Hand."; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 35, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID uses the one-based 35, so it reads "Clear", then the package id, then "35".
            return "Clear" + packageId + 35;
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

            // True once level index 34 has a recorded clear.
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
        // Only the first recorded clear of index 34 passes this test.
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
/// Same scheme for package 3, LV_INDEX 51, which is shown as level 52; Index 3 in group 4.
/// </summary>
public class ClearBeachForest52 : MahjongQuest
{
    const int PACKAGE = 3;
    const int LV_INDEX = 51;
    public override int GroupIndex { get { return 4; } }
    public override int Index { get { return 3; } }
    public override string Title { get { return "I love Peaches!"; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 52, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // 52 is the one-based level number, one more than LV_INDEX.
            return "Clear" + packageId + 52;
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
        // Only the first recorded clear of index 51 passes; later clears leave State unchanged.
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
/// Same scheme for package 3, LV_INDEX 57, which is shown as level 58; Index 5 in group 4.
/// </summary>
public class ClearBeachForest58 : MahjongQuest
{
    const int PACKAGE = 3;
    const int LV_INDEX = 57;
    public override int GroupIndex { get { return 4; } }
    public override int Index { get { return 5; } }
    public override string Title { get { return "Ride on my Back."; } }
    public override string Description
    {
        get
        {
            string packageDisplay = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 58, packageDisplay);
        }
    }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }
    public override string ID
    {
        get
        {
            string packageId = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // The ID ends in the one-based 58.
            return "Clear" + packageId + 58;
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
        // Only the first recorded clear of index 57 passes this test.
        if (clearedData.record.clearCount == 1)
        {
            // Both the pack and the level number of the cleared level must match, so a clear of
            // level index 57 in a different package is ignored.
            if (level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
            }
        }
    }
}
