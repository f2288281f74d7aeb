/*
 * Defines five quests for package 7 in group 8, each completed by clearing one level and each
 * rewarding 5 coin. Completion has two routes. IsAchieved and GetProgress read the stored clear
 * count of levels[LV_INDEX] from DataContainer<Data.Root>.Data on every call. OnClearedLevel is
 * attached to the static ClearPopupHandler.onClearedLevel event between BeginTracking and
 * EndTracking, and it sets State to ACHIEVED when an event for the target level arrives with that
 * count at exactly 1. The displayed level number is a literal in Description and ID and equals
 * LV_INDEX + 1 in every class, so these must be edited together.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using System;

/*
 * 신비의 숲 21
 */
public class ClearWinterForest21 : MahjongQuest
{
    /// <summary>
    /// Package slot shared by every quest in this file, all of which also use GroupIndex 8.
    /// </summary>
    private const int PACKAGE = 7;  /* 신비의 숲 */
    /// <summary>
    /// Zero-based: 20 addresses the level shown as 21.
    /// </summary>
    private const int LV_INDEX = 20;

    public override int GroupIndex { get { return 8; } }    //그룹
    /// <summary>
    /// Index runs from 1 to 5 across this file in ascending level order; this quest is 1.
    /// </summary>
    public override int Index { get { return 1; } }             //순서
    public override string Title { get { return "Let's go shopping!"; } }
    /// <summary>
    /// The display name is fetched from the loaded package on each read; only the level number is
    /// fixed.
    /// </summary>
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 21, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            // Concatenation turns the int into text, so a package id of abc gives Clearabc21.
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 21;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            // These asserts guard the data load, the package index and the level index before
            // indexing. The other members index the same arrays without them.
            Debugger.Assert(DataContainer<Data.Root>.Data != null);
            Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            Data.Package vPack = DataContainer<Data.Root>.Data.packages[PACKAGE];
            Debugger.Assert(vPack != null);
            Debugger.Assert(LV_INDEX < vPack.levels.Length);
            // A level already cleared before tracking started still counts here, since any count
            // above zero passes.
            return vPack.levels[LV_INDEX].record.clearCount > 0;               // 레코드 획득
        }
    }

    public override void BeginTracking()
    {
        // EndTracking removes this same method group; the delegates compare equal because target
        // and method match, so unsubscription works.
        ClearPopupHandler.onClearedLevel += this.OnClearedLevel;
    }
    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= this.OnClearedLevel;
    }

    public override string GetProgress()
    {
        // Derived from the record, not from State: 1/1 once clearCount is above zero, otherwise
        // 0/1.
        int vAchieved = IsAchieved ? 1 : 0;
        int vGoal = 1;
        return string.Format("{0}/{1}", vAchieved, vGoal);
    }

    private void OnAchieved()
    {
        // Same assignment as the matching branch in OnClearedLevel.
        State = STATE.ACHIEVED;
    }

    private void OnClearedLevel(Level level)
    {
        // Always reads the target level's record, whichever level the event carries.
        Data.Level vLevel = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // Needs clearCount of exactly 1 plus pack 7 and LevelNumber 20. An event arriving with a
        // count of 2 or more changes nothing here.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}


/*
 * 신비의 숲 28
 */
public class ClearWinterForest28 : MahjongQuest
{
    private const int PACKAGE = 7;  /* 신비의 숲 */
    /// <summary>
    /// Slot 27 for the level shown as 28 in Description and ID.
    /// </summary>
    private const int LV_INDEX = 27;

    public override int GroupIndex { get { return 8; } }    //그룹
    /// <summary>
    /// Second in group 8, after the level 21 quest.
    /// </summary>
    public override int Index { get { return 2; } }             //순서
    public override string Title { get { return "Chitty Chitty Bang Bang"; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 28, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 28;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            Debugger.Assert(DataContainer<Data.Root>.Data != null);
            Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            Data.Package vPack = DataContainer<Data.Root>.Data.packages[PACKAGE];
            Debugger.Assert(vPack != null);
            Debugger.Assert(LV_INDEX < vPack.levels.Length);
            return vPack.levels[LV_INDEX].record.clearCount > 0;               // 레코드 획득
        }
    }

    public override void BeginTracking()
    {
        ClearPopupHandler.onClearedLevel += this.OnClearedLevel;
    }
    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= this.OnClearedLevel;
    }

    public override string GetProgress()
    {
        int vAchieved = IsAchieved ? 1 : 0;
        int vGoal = 1;
        return string.Format("{0}/{1}", vAchieved, vGoal);
    }

    private void OnAchieved()
    {
        State = STATE.ACHIEVED;
    }

    private void OnClearedLevel(Level level)
    {
        Data.Level vLevel = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // First-clear test for LevelNumber 27 of pack 7.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}

/*
 * 신비의 숲 37
 */
public class ClearWinterForest37 : MahjongQuest
{
    private const int PACKAGE = 7;  /* 신비의 숲 */
    /// <summary>
    /// Slot 36 for level 37. The level 37 quest of package 8 uses the same slot, so the two IDs
    /// differ only by package id.
    /// </summary>
    private const int LV_INDEX = 36;

    public override int GroupIndex { get { return 8; } }    //그룹
    public override int Index { get { return 3; } }             //순서
    public override string Title { get { return "Abracadabra!"; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 37, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 37;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            Debugger.Assert(DataContainer<Data.Root>.Data != null);
            Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            Data.Package vPack = DataContainer<Data.Root>.Data.packages[PACKAGE];
            Debugger.Assert(vPack != null);
            Debugger.Assert(LV_INDEX < vPack.levels.Length);
            return vPack.levels[LV_INDEX].record.clearCount > 0;               // 레코드 획득
        }
    }

    public override void BeginTracking()
    {
        ClearPopupHandler.onClearedLevel += this.OnClearedLevel;
    }
    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= this.OnClearedLevel;
    }

    public override string GetProgress()
    {
        int vAchieved = IsAchieved ? 1 : 0;
        int vGoal = 1;
        return string.Format("{0}/{1}", vAchieved, vGoal);
    }

    private void OnAchieved()
    {
        State = STATE.ACHIEVED;
    }

    private void OnClearedLevel(Level level)
    {
        Data.Level vLevel = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // Sets State only for slot 36 of pack 7 at a clear count of exactly 1.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}


/*
 * 신비의 숲 52
 */
public class ClearWinterForest52 : MahjongQuest
{
    private const int PACKAGE = 7;  /* 신비의 숲 */
    /// <summary>
    /// Slot 51 for the level shown as 52; Description and ID hard-code 52.
    /// </summary>
    private const int LV_INDEX = 51;

    public override int GroupIndex { get { return 8; } }    //그룹
    public override int Index { get { return 4; } }             //순서
    public override string Title { get { return "Tick tock, tick tock"; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 52, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 52;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            Debugger.Assert(DataContainer<Data.Root>.Data != null);
            Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            Data.Package vPack = DataContainer<Data.Root>.Data.packages[PACKAGE];
            Debugger.Assert(vPack != null);
            Debugger.Assert(LV_INDEX < vPack.levels.Length);
            return vPack.levels[LV_INDEX].record.clearCount > 0;               // 레코드 획득
        }
    }

    public override void BeginTracking()
    {
        ClearPopupHandler.onClearedLevel += this.OnClearedLevel;
    }
    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= this.OnClearedLevel;
    }

    public override string GetProgress()
    {
        int vAchieved = IsAchieved ? 1 : 0;
        int vGoal = 1;
        return string.Format("{0}/{1}", vAchieved, vGoal);
    }

    private void OnAchieved()
    {
        State = STATE.ACHIEVED;
    }

    private void OnClearedLevel(Level level)
    {
        Data.Level vLevel = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // Same first-clear test, against slot 51.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}

/*
 * 신비의 숲 55
 */
public class ClearWinterForest55 : MahjongQuest
{
    private const int PACKAGE = 7;  /* 신비의 숲 */
    /// <summary>
    /// Slot 54 for level 55, the highest level among these quests.
    /// </summary>
    private const int LV_INDEX = 54;

    public override int GroupIndex { get { return 8; } }    //그룹
    /// <summary>
    /// Index 5, last in group 8.
    /// </summary>
    public override int Index { get { return 5; } }             //순서
    public override string Title { get { return "I can see well at night!"; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 55, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 55;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            Debugger.Assert(DataContainer<Data.Root>.Data != null);
            Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            Data.Package vPack = DataContainer<Data.Root>.Data.packages[PACKAGE];
            Debugger.Assert(vPack != null);
            Debugger.Assert(LV_INDEX < vPack.levels.Length);
            return vPack.levels[LV_INDEX].record.clearCount > 0;               // 레코드 획득
        }
    }

    public override void BeginTracking()
    {
        ClearPopupHandler.onClearedLevel += this.OnClearedLevel;
    }
    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= this.OnClearedLevel;
    }

    public override string GetProgress()
    {
        int vAchieved = IsAchieved ? 1 : 0;
        int vGoal = 1;
        return string.Format("{0}/{1}", vAchieved, vGoal);
    }

    private void OnAchieved()
    {
        State = STATE.ACHIEVED;
    }

    private void OnClearedLevel(Level level)
    {
        Data.Level vLevel = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // Sets State only for LevelNumber 54 of pack 7 while the stored clear count is exactly 1.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}
