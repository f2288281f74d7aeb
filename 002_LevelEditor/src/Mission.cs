/*
 * Tracks one level goal as an amount counted up toward a target. Its state goes from ONGOING to
 * SUCCESS, or to FAILED for TIME missions, when the count reaches the target. UpdateMission adds
 * progress, AddExtraTime raises the target and reopens the mission, and both report the resulting
 * state through onUpdateMission when it is set.
 */
using System;
using PriveLio.Diagnostics;

public class Mission
{
    // Enums------------------------------
    public enum MState
    {
        ONGOING,
        SUCCESS,
        FAILED
    }
    
    public enum MType
    {
        CLEAR,
        TIME,
        GOLD,
        BABYBIRD
    }
    // ----------------------------------------------
    
    // Member variables-------------------
    MType type;
    MState state;
    
    int targetAmount;
    int currentAmount;

    /// <summary>
    /// Called after every UpdateMission, even when the mission was already finished and nothing
    /// changed.
    /// </summary>
    public Action<MState> onUpdateMission;
    // ----------------------------------------------
    
    // Properties------------------------------
    public MType Type
    {
        get
        {
            return this.type;
        }
    }

    public MState State
    {
        get
        {
            return this.state;
        }
    }
    
    public int TargetAmount
    {
        get
        {
            return this.targetAmount;
        }
    }
    
    public int CurrentAmount
    {
        get
        {
            return this.currentAmount;
        }
    }

	// ----------------------------------------------
    
    // Methods--------------------------------
    public Mission( MType _type, int _amount )
    {
        this.type = _type;
        this.targetAmount = _amount;
        this.currentAmount = 0;
        this.state = MState.ONGOING;
    }
    
    /// <summary>
    /// The target is kept, so extra time added earlier still counts after a reset.
    /// </summary>
    public void Reset()
    {
        this.currentAmount = 0;
        this.state = MState.ONGOING;
    }
    
    /// <summary>
    /// Progress counts only while ONGOING. For example, with a target of 10 and 8 already counted,
    /// adding 2 reaches 10: a TIME mission becomes FAILED, and any other type becomes SUCCESS.
    /// </summary>
    public void UpdateMission( int amount )
    {
        if (this.state == MState.ONGOING)
        {
            this.currentAmount += amount;
            if (this.currentAmount >= this.targetAmount)
            {
                if (this.type == MType.TIME)
                    this.state = MState.FAILED;
                else
                    this.state = MState.SUCCESS;
            }
        }

        if (onUpdateMission != null)
        {
            onUpdateMission(this.state);
        }
    }
    
    /// <summary>
    /// Overshooting the target, for example 8 + 4 against 10, gives -2 and trips the assert.
    /// </summary>
    public int GetRemainAmount()
    {
        Debugger.Assert(targetAmount >= currentAmount, "Mission.GetRemainAmount - targetAmount < currentAmount");
        return targetAmount - currentAmount;
    }
    
    /// <summary>
    /// Reopens the mission whatever its type and keeps the current count. For example, a target of
    /// 60 reached at 60 becomes 75 after adding 15, and 15 more must be counted before it finishes
    /// again.
    /// </summary>
    public void AddExtraTime(int amount)
    {
        this.state = MState.ONGOING;
        this.targetAmount += amount;
        if (onUpdateMission != null)
        {
            onUpdateMission(this.state);
        }
    }

    /// <summary>
    /// Unlike the other state changes, this one does not call onUpdateMission.
    /// </summary>
    public void ForceAbort()
    {
        this.state = MState.FAILED;
    }
    // ----------------------------------------------
}
