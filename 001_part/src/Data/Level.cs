namespace Data
{
    /// <summary>A level as the data holds it: its tiles, missions and star scores.</summary>
    public class Level : Savable<Level.Record>
    {
        public int index;
        public int time;
        public int[] missionTypes;
        public int[] missionAmounts;
        public int[] starScores;
        public int[] tileSet;
        public bool[] spTileSet;
        public string[] tiles;

        public class Record
        {
            public int clearCount;
            public int earnedStar;
            public int bestScore;
            public bool isOpened;
            public int continueCount;
        }
    }
}
