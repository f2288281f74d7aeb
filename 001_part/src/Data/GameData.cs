namespace Data
{
    /// <summary>The player's state that belongs to no package or level.</summary>
    public class GameData : Savable<GameData.Record>
    {
        public class Record
        {
            public bool[] dailyRewardReceived = new bool[7];
            public int lastPlayedPack;
            public string lastPlayedTime = string.Empty;
            public bool[] tutorialCleared = new bool[10];
            public Setting setting = new Setting();
        }

        /// <summary>A booster is unlocked once the tutorial at that position is cleared.</summary>
        public bool IsItemUnlocked(int index)
        {
            return record.tutorialCleared[index];
        }
    }
}
