namespace Data
{
    /// <summary>An item the mascot can wear. type tells how it is had: 0 bought, 1 collection, 2 daily reward.</summary>
    public class CharacterItem : Savable<CharacterItem.Record>
    {
        public string name;
        public int category;
        public int number;
        public int price;
        public int type;

        /// <summary>Category numbers; Set is the count of the four single-slot categories.</summary>
        public static class Category
        {
            public const int AccessoryHead = 0;
            public const int AccessoryFace = 1;
            public const int Cloth = 2;
            public const int AccessoryBody = 3;
            public const int Set = 4;
        }

        public class Record
        {
            public bool isCollected;
        }

        public bool IsBuyable() { return type == 0; }

        public bool IsCollection() { return type == 1; }

        public bool IsDailyReward() { return type == 2; }
    }
}
