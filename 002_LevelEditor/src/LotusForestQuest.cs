/*
 * Defines six quests for package 8, each completed by clearing one level of that package and each
 * rewarding 5 coin. Every quest reads the shared DataContainer<Data.Root>.Data package table.
 * IsAchieved and GetProgress derive completion from the stored clear count of levels[LV_INDEX] on
 * every call. BeginTracking and EndTracking add and remove OnClearedLevel on the static
 * ClearPopupHandler.onClearedLevel event, and that handler sets State to ACHIEVED when the target
 * level reports a clear count of exactly 1. The two calls must be paired: the event is static, so
 * a quest left subscribed keeps reacting, and subscribing twice runs the handler twice per clear.
 */
using UnityEngine;
using PriveLio.Diagnostics;
using System;

/*
 * 연꽃 숲 11
 */
public class ClearLotusForest11 : MahjongQuest
{
    /// <summary>
    /// Index into the packages array. Every quest in this file uses 8, together with GroupIndex 9.
    /// </summary>
    private const int PACKAGE = 8;  /* 연꽃 숲 */
    /// <summary>
    /// Zero-based slot: 10 addresses the level shown as 11. Description and ID hard-code 11, so all
    /// three must change together.
    /// </summary>
    private const int LV_INDEX = 10;

    /// <summary>
    /// All quests here share group 9. Index orders them within it, from 0 for level 4 up to 5 for
    /// level 50, in ascending level order.
    /// </summary>
    public override int GroupIndex { get { return 9; } }    //그룹
    public override int Index { get { return 1; } }             //순서
    public override string Title { get { return "Break the darkness."; } }
    /// <summary>
    /// Reads the package display name on every call, so the text follows the loaded data. The level
    /// number is a literal, not LV_INDEX + 1.
    /// </summary>
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 11, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            // Concatenation turns the int into text, so a package id of abc yields Clearabc11.
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 11;
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            // These asserts check that the data is loaded and both indices are in range before
            // indexing. Description, ID and OnClearedLevel index the same arrays without them and
            // rely on the same preconditions.
            Debugger.Assert(DataContainer<Data.Root>.Data != null);
            Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
            Data.Package vPack = DataContainer<Data.Root>.Data.packages[PACKAGE];
            Debugger.Assert(vPack != null);
            Debugger.Assert(LV_INDEX < vPack.levels.Length);
            // Any count above zero counts, so a level cleared before tracking began still reports
            // as achieved.
            return vPack.levels[LV_INDEX].record.clearCount > 0;               // 레코드 획득
        }
    }

    public override void BeginTracking()
    {
        // EndTracking removes this same method group; the two delegates compare equal because
        // their target and method match, so unsubscription finds it.
        ClearPopupHandler.onClearedLevel += this.OnClearedLevel;
    }
    public override void EndTracking()
    {
        ClearPopupHandler.onClearedLevel -= this.OnClearedLevel;
    }

    public override string GetProgress()
    {
        // Recomputed from the stored record rather than from State: it reads 1/1 once the level
        // has any clear and 0/1 otherwise.
        int vAchieved = IsAchieved ? 1 : 0;
        int vGoal = 1;
        return string.Format("{0}/{1}", vAchieved, vGoal);
    }

    private void OnAchieved()
    {
        // Sets the same state as the matching branch of OnClearedLevel.
        State = STATE.ACHIEVED;
    }

    private void OnClearedLevel(Level level)
    {
        // Fetches the stored record of the target level, not of the level passed in; the passed
        // level only decides whether the event concerns this quest.
        Data.Level vLevel = DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX];
        // All three must hold: the count is exactly 1, and the event's pack and level numbers
        // equal PACKAGE and LV_INDEX. LevelNumber is therefore compared zero-based, 10 here. An
        // event arriving with a count of 0, 2 or more leaves State untouched.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}


/*
 * 연꽃 숲 22
 */
public class ClearLotusForest22 : MahjongQuest
{
    private const int PACKAGE = 8;  /* 연꽃 숲 */
    /// <summary>
    /// Zero-based slot 21 for the level shown as 22 in Description and ID.
    /// </summary>
    private const int LV_INDEX = 21;

    public override int GroupIndex { get { return 9; } }    //그룹
    /// <summary>
    /// Second in group 9, after the level 11 quest.
    /// </summary>
    public override int Index { get { return 2; } }             //순서
    public override string Title { get { return "Never lose hope."; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 22, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            // Yields Clear, then the package id, then 22.
            return "Clear" + vID + 22;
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
        // Matches only when LevelNumber is 21 and the stored clear count of slot 21 is exactly 1.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}

/*
 * 연꽃 숲 31
 */
public class ClearLotusForest31 : MahjongQuest
{
    private const int PACKAGE = 8;  /* 연꽃 숲 */
    /// <summary>
    /// Slot 30 is the level shown as 31; the literal 31 in Description and ID must move with it.
    /// </summary>
    private const int LV_INDEX = 30;

    public override int GroupIndex { get { return 9; } }    //그룹
    public override int Index { get { return 3; } }             //순서
    public override string Title { get { return "Look at my cool claws!"; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 31, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 31;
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
        // Same first-clear test, against slot 30 of package 8.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}


/*
 * 연꽃 숲 37
 */
public class ClearLotusForest37 : MahjongQuest
{
    private const int PACKAGE = 8;  /* 연꽃 숲 */
    /// <summary>
    /// Slot 36 for the level shown as 37; Description and ID hard-code 37.
    /// </summary>
    private const int LV_INDEX = 36;

    public override int GroupIndex { get { return 9; } }    //그룹
    public override int Index { get { return 4; } }             //순서
    /// <summary>
    /// The \n embeds a line break inside the title string.
    /// </summary>
    public override string Title { get { return "Where is a crocodile\nbird?"; } }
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
        // Sets State only for LevelNumber 36 of pack 8, and only while the clear count is exactly
        // 1.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}


/*
 * 연꽃 숲 4
 */
public class ClearLotusForest4 : MahjongQuest
{
    private const int PACKAGE = 8;  /* 연꽃 숲 */
    /// <summary>
    /// Zero-based: level 4 is levels[3]. Description and ID use 4 and must move with it.
    /// </summary>
    private const int LV_INDEX = 3;

    public override int GroupIndex { get { return 9; } }    //그룹
    /// <summary>
    /// Index 0 puts this quest first in group 9, even though the class is declared fifth in the
    /// file.
    /// </summary>
    public override int Index { get { return 0; } }             //순서
    public override string Title { get { return "This is heaven!"; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 4, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 4;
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
        // Slot 3 is compared against LevelNumber, so the event must report 3 for level 4.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}


/*
 * 연꽃 숲 50
 */
public class ClearLotusForest50 : MahjongQuest
{
    private const int PACKAGE = 8;  /* 연꽃 숲 */
    /// <summary>
    /// Slot 49 is the level shown as 50; Description and ID hard-code 50.
    /// </summary>
    private const int LV_INDEX = 49;

    public override int GroupIndex { get { return 9; } }    //그룹
    /// <summary>
    /// Highest Index in group 9, matching the highest level number in this file.
    /// </summary>
    public override int Index { get { return 5; } }             //순서
    public override string Title { get { return "Say ''cheese!''"; } }
    public override string Description { get { string vDis = DataContainer<Data.Root>.Data.packages[PACKAGE].display; return string.Format("Clear level {0} in {1}.", 50, vDis); } }
    public override string RewardItemName { get { return "coin"; } }
    public override int RewardCount { get { return 5; } }

    public override string ID
    {
        get
        {
            string vID = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
            return "Clear" + vID + 50;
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
        // Same first-clear test, against slot 49.
        if (vLevel.record.clearCount == 1 && level.PackNumber == PACKAGE && level.LevelNumber == LV_INDEX)          // 대상 Lv면
        {
            State = STATE.ACHIEVED;                                                                                 /* 완료 : OnAchieved() */
        }
    }
}
