// Stand-in for the maker's PriveLio.Diagnostics.Debugger: a failed Assert is logged as an error
// through Debug.LogError and the game goes on, as an assert does in a player build.
namespace PriveLio.Diagnostics
{
    public static class Debugger
    {
        public static void Assert(bool condition) { Assert(condition, null); }

        public static void Assert(bool condition, string message)
        {
            if (!condition) UnityEngine.Debug.LogError("Assert failed: " + (message ?? new System.Diagnostics.StackTrace(2, false).ToString().Trim()));
        }
    }
}
