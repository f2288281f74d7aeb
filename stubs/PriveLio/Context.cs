// Stand-ins for the maker's ad and platform services (PriveLio.Context): there is no video and no
// banner; installed is the time of the first run, kept in PlayerPrefs under "BM_INSTALLED".
using System;
using UnityEngine;

namespace PriveLio.Context
{
    public static class AdManager
    {
        public static bool IsPossibleToShowVideo() { return false; }

        /// <summary>No video can be shown: the callback hears that it was not watched.</summary>
        public static void ShowVideo(string placement, Action<bool> onFinished, int option = 0)
        {
            if (onFinished != null) onFinished(false);
        }

        public static void SkipInterstitial(float seconds = 0) { }

        public static void Stop() { }

        public static float GetBannerHeightInPixel() { return 0f; }
    }

    public static class BMPlatform
    {
        public static DateTime installed
        {
            get
            {
                const string key = "BM_INSTALLED";
                if (!PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.SetString(key, DateTime.UtcNow.ToString("o"));
                    PlayerPrefs.Save();
                }
                return DateTime.Parse(PlayerPrefs.GetString(key, null), null, System.Globalization.DateTimeStyles.RoundtripKind);
            }
        }
    }
}
