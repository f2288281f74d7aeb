/*
 * Marks a quest done once level index 24 of package 0 has a clear. IsAchieved and GetProgress read
 * the saved clearCount from the shared DataContainer<Data.Root> data. BeginTracking hooks
 * OnClearedLevel to ClearPopupHandler.onClearedLevel so State can change during play, and
 * EndTracking unhooks it.
 */
using System;
using PriveLio.Diagnostics;

public class ClearGreenForest25 : MahjongQuest
{
	/// <summary>
	/// We know the package this level belongs to.
	/// </summary>
	private const int PACKAGE = 0;
	/// <summary>
	/// This particular quest belongs to the 25th level.
	/// </summary>
	private const int LV_INDEX = 24;
	// ----------------------------------------------
	// Quest interface

	public override int GroupIndex { get { return 1; } }
	public override int Index { get { return 2; } }
	public override string Title { get { return "Master of standing on\none leg"; } }
	public override string Description 
	{
		get 
		{ 
			string package = DataContainer<Data.Root>.Data.packages[PACKAGE].display;
			// Zero-based LV_INDEX 24 prints as level 25, followed by package 0's display name.
			return string.Format("Clear level {0} in {1}.", LV_INDEX + 1, package); 
		}
	}
	public override string RewardItemName { get { return "coin"; } }
	public override int RewardCount { get { return 5; } }

	public override string ID
	{
		get 
		{
			string package = DataContainer<Data.Root>.Data.packages[PACKAGE].id;
			// Joined with no separators: "Clear", package 0's id, then the number 25.
			return "Clear" + package + (LV_INDEX + 1); 
		}
	}
	
	protected override bool IsAchieved
	{
		get 
		{
			// Preconditions for the indexing below: data loaded, and PACKAGE and LV_INDEX inside
			// their arrays.
			Debugger.Assert(DataContainer<Data.Root>.Data != null);
			Debugger.Assert(PACKAGE < DataContainer<Data.Root>.Data.packages.Length);
			Debugger.Assert(DataContainer<Data.Root>.Data.packages[PACKAGE] != null);
			Debugger.Assert(LV_INDEX < DataContainer<Data.Root>.Data.packages[PACKAGE].levels.Length);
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
		// A single step: "1/1" once clearCount is above zero, else "0/1".
		int cur = IsAchieved ? 1 : 0;
		int max = 1;
		return string.Format("{0}/{1}", cur, max);
	}
	
	void OnAchieved()
	{
		this.State = STATE.ACHIEVED;
	}

	/// <summary>
	/// Runs for every cleared level. State changes only for pack 0, level 24, with a stored count
	/// of exactly 1, and not at 2 or more.
	/// </summary>
	void OnClearedLevel(Level level)
	{
		//  This is the clear count, we want to check after the first clear.
		if(DataContainer<Data.Root>.Data.packages[PACKAGE].levels[LV_INDEX].record.clearCount==1
			&& level.PackNumber==PACKAGE
			&& level.LevelNumber==LV_INDEX)
		{
			this.State = STATE.ACHIEVED;
		}
	}
}
