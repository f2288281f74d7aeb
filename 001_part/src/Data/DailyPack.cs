using System.Linq;

namespace Data
{
    /// <summary>The daily game of one month: a level a day and three rewards.</summary>
    public class DailyPack : Savable<DailyPack.Record>
    {
        public string[] rewardTypes;
        public int[] rewardAmounts;
        public Level[] levels;

        public class Record
        {
            public bool[] isRewardReceived = new bool[3];
        }

        public int ClearedLevelCount
        {
            get { return levels.Count(l => l.record.clearCount > 0); }
        }
    }
}
