using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from a fresh engine with a PlayerPrefs file of its own, and fails if the game
/// logged an error (a failed assert, or an exception in a frame).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "mahjong-test-" + Guid.NewGuid() + ".json");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("MAHJONG_PREFS", prefs);
        Environment.SetEnvironmentVariable("MAHJONG_VARIANT", null);
        EngineHost.Reset();
    }

    /// <summary>Boots the game as the example does.</summary>
    protected void Boot(string variant = null)
    {
        Host.Start(prefs, variant);
    }

    protected static string[] Errors()
    {
        return EngineHost.Log.Where(l => l.StartsWith("Error")).ToArray();
    }

    public virtual void Dispose()
    {
        Assert.Empty(Errors());
        Environment.SetEnvironmentVariable("MAHJONG_VARIANT", null);
        File.Delete(prefs);
    }
}
