/*
 * Describes a themed set of levels and works out its progress from each level's saved record. A
 * level counts as cleared once its clearCount is above zero, and earned stars are the sum of every
 * level's earnedStar.
 */
using System.Linq;

namespace Data
{
    /// <summary>A package: a themed set of levels.</summary>
    public class Package : Savable<Package.Record>
    {
        public string display;
        public int needStarCount;
        public int maxBoardSize;
        public bool isPublished;
        public bool isPremiumPack;
        public string id;
        public Level[] levels;
        public Collection[] collections;

        public class Record
        {
            public int lastLevelIndex;
            public bool isCleared;
            public bool isLocked;
            public int[] collectCount = new int[4];
            public bool hasRewardReceived;
        }

        public int ClearedLevelCount
        {
            get { return levels.Count(l => l.record.clearCount > 0); }
        }

        public int EarnedStarCount
        {
            get { return levels.Sum(l => l.record.earnedStar); }
        }

        public int TotalStarCount
        {
            // Three stars a level are assumed: 12 levels give 36, whatever starScores holds.
            get { return levels.Length * 3; }
        }
    }
}
