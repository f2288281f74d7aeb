// Stand-in for the maker's data container (DataContainer<T>): holds the loaded game data, set by
// whoever loads it, and the data variant: "A", "B" or "C" from the environment variable
// MAHJONG_VARIANT, "A" when unset.
public static class DataContainer<T>
{
    public static T Data { get; set; }

    public static string GetPostfix()
    {
        var v = System.Environment.GetEnvironmentVariable("MAHJONG_VARIANT");
        return string.IsNullOrEmpty(v) ? "A" : v;
    }
}
