/*
 * Keeps what the mascot wears as one item index for each category in a saved record.
 * GetCategoryItemIndex and SetCategoryItemIndex both map a CharacterItem category number to the
 * matching record field. Any number outside the four single-slot categories, Set included, goes to
 * setItemIndex. A slot holding -1 is empty.
 */
namespace Data
{
    /// <summary>The mascot and what it wears; -1 is an empty slot.</summary>
    public class Character : Savable<Character.Record>
    {
        public class Record
        {
            public bool isWearSetItem;
            public int setItemIndex = -1;
            public int headAcc = -1;
            public int faceAcc = -1;
            public int bodyCloth = -1;
            public int bodyAcc = -1;
        }

        public int GetCategoryItemIndex(int category)
        {
            switch (category)
            {
                case CharacterItem.Category.AccessoryHead: return record.headAcc;
                case CharacterItem.Category.AccessoryFace: return record.faceAcc;
                case CharacterItem.Category.Cloth: return record.bodyCloth;
                case CharacterItem.Category.AccessoryBody: return record.bodyAcc;
                // Category.Set (4) lands here, and so does an unknown number such as 7 or -1. The
                // setter below sends those numbers to the same field.
                default: return record.setItemIndex;
            }
        }

        public void SetCategoryItemIndex(int category, int index)
        {
            switch (category)
            {
                case CharacterItem.Category.AccessoryHead: record.headAcc = index; break;
                case CharacterItem.Category.AccessoryFace: record.faceAcc = index; break;
                case CharacterItem.Category.Cloth: record.bodyCloth = index; break;
                case CharacterItem.Category.AccessoryBody: record.bodyAcc = index; break;
                default: record.setItemIndex = index; break;
            }
        }
    }
}
