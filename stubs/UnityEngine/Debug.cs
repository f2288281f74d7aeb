// Stand-in for UnityEngine.Debug: messages go to standard error and to EngineHost.Log.
namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string kind, object message)
        {
            string line = kind + message;
            EngineHost.Log.Add(line);
            System.Console.Error.WriteLine(line);
        }

        public static void Log(object message) { Write("", message); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }
    }
}
