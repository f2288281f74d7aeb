/// <summary>
/// Tracks a quest for clearing level 51 of package 2, worth 5 coins. IsAchieved and GetProgress
/// read the saved clear count from the shared data root. Between BeginTracking and EndTracking, a
/// clear-event handler marks the quest achieved when that level's stored count reads 1.
/// </summary>
public class ClearBlossomForest51 : MahjongQuest
{
    const int PACKAGE = 2;
    /// <summary>
    /// Zero-based index into the package's levels array, so level 51 as shown to the player is
    /// index 50.
    /// </summary>
    const int LV_INDEX = 50;

    public override int GroupIndex => 3;

    public override int Index => 5;

    public override string Title
    {
        get { return "Jingle Bell"; }
    }

    public override string Description
    {
        get
        {
            var pack = DataContainer<Data.Root>.Data.packages[PACKAGE].display;

            return string.Format("Clear level {0} in {1}.", 51, pack);
        }
    }

    public override string RewardItemName { get { return "coin"; } }

    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string name = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // Appends the one-based number, so the ID ends in 51 and not in LV_INDEX.
            return "Clear" + name + 51;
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

            return DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX].record.clearCount > 0;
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
        var cur = IsAchieved ? 1 : 0;
        var max = 1;

        // Yields "1/1" once the level has any clear, otherwise "0/1".
        return $"{cur}/{max}";
    }

    void OnAchieved()
    {
        State = PriveLio.Quest.STATE.ACHIEVED;
    }

    void OnClearedLevel(Level level)
    {
        var lv = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // State changes only when the stored count is exactly 1 and the event names this pack and
        // level. A count of 2 or more, or another level, leaves it alone.
        if (lv.record.clearCount == 1 &&
            level.PackNumber == PACKAGE &&
            level.LevelNumber == LV_INDEX)
        {
            State = PriveLio.Quest.STATE.ACHIEVED;
        }
    }
}
