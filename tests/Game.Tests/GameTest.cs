using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from a fresh engine and a PlayerPrefs file of its own, boots the game as a new process
/// does, and fails if the game logged an error (a failed assert, or an exception in a frame).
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

    /// <summary>Boots the game as the example does (a scene given is opened alone instead), as in a
    /// new process: the game's static events have no listeners and its static states (enums) are at
    /// their first value.</summary>
    protected void Boot(string variant = null, string scene = null)
    {
        foreach (var f in typeof(Director).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsEnum))
            {
                f.SetValue(null, f.FieldType.IsEnum ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
        Host.Start(prefs, variant, scene);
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
