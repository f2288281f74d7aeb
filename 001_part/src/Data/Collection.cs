namespace Data
{
    /// <summary>The collectables a level's prize box may give.</summary>
    public class Collection
    {
        public int[] collection;
        public string key;
    }
}
