using System.Linq;

namespace Data
{
    /// <summary>All the game data: what DataContainer&lt;Data.Root&gt;.Data holds.</summary>
    public class Root
    {
        public GameData gameData;
        public Package[] packages;
        public Character character;
        public CharacterItem[] characterItems;
        public DailyPack[] dailyPacks;

        public int TotalEarnedStarCount
        {
            get { return packages.Sum(p => p.EarnedStarCount); }
        }

        /// <summary>The item of that category and number, or null when there is none.</summary>
        public CharacterItem GetCharacterItemWithNumber(int category, int number)
        {
            return characterItems.FirstOrDefault(i => i.category == category && i.number == number);
        }

        public CharacterItem GetCharacterItemWithName(string name)
        {
            return characterItems.FirstOrDefault(i => i.name == name);
        }

        /// <summary>The index of the package that holds the level, or -1.</summary>
        public int GetPackageIndex(Level level)
        {
            return System.Array.FindIndex(packages, p => System.Array.IndexOf(p.levels, level) >= 0);
        }
    }
}
