// Stand-ins for the maker's small services: analytics (DWATTHelper) writes to the log; the banner
// (BannerAnchor) never shows; BMCommon.BMTool converts screen pixels to world length.
using UnityEngine;

public static class DWATTHelper
{
    public static void logEvent(string eventName, params object[] args)
    {
        Debug.Log("Analytics " + eventName + " " + string.Join(", ", args));
    }

    public static void startStageEvent(string stageName) { Debug.Log("Analytics start " + stageName); }

    public static void endStageEvent(bool success, int starCount = 0) { Debug.Log("Analytics end " + success + " " + starCount); }
}

public static class BannerAnchor
{
    public static bool BannerActive { get; set; }
}

public static class BMCommon
{
    public static class BMTool
    {
        public static float ConvertPixelToWorldLength(Camera cam, float pixel)
        {
            return pixel * cam.orthographicSize * 2f / Screen.height;
        }
    }
}
