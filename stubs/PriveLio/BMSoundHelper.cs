// Stand-in for the maker's sound helper (BMSoundHelper): no sound is played; it keeps what would
// be playing (the music and the last effects) so the host can tell.
using System.Collections.Generic;

public static class BMSoundHelper
{
    static readonly List<string> effects = new List<string>();

    static BMSoundHelper()
    {
        UnityEngine.EngineHost.Resetting += () => { effects.Clear(); BGM = null; EnableBGM = EnableSFX = true; };
    }

    public static bool EnableBGM { get; set; } = true;
    public static bool EnableSFX { get; set; } = true;

    /// <summary>The music playing, or null.</summary>
    public static string BGM { get; private set; }

    /// <summary>The sound effects played since the last call, oldest first.</summary>
    public static string[] TakeEffects()
    {
        var list = effects.ToArray();
        effects.Clear();
        return list;
    }

    public static bool IsPlaying(string name) { return BGM == name; }

    public static void Play(string name, bool loop = false, float volume = 1f)
    {
        if (EnableSFX) effects.Add(name);
    }

    public static void PlayBGM(string name, float fadeTime = 0f, bool loop = true, bool restart = false) { BGM = name; }

    public static void StopBGM(float delay, bool fade, float fadeTime) { BGM = null; }
}
