// Stand-in for UnityEngine.Application, Screen and Handheld: a fixed portrait screen; quitting is
// left to the host (EngineHost.QuitRequested); no screenshots and no activity indicator.
namespace UnityEngine
{
    public static class Application
    {
        public static string dataPath { get { return System.IO.Directory.GetCurrentDirectory(); } }

        public static void CaptureScreenshot(string filename) { }

        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
    }

    public enum AndroidActivityIndicatorStyle { Large }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }

        public static void StartActivityIndicator() { }

        public static void StopActivityIndicator() { }
    }
}
