using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts from a fresh engine, with the game's statics as in a new process and a PlayerPrefs
/// file of its own, and fails if the game logged an error (a failed assert, or an exception in a frame).
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "mahjong-test-" + Guid.NewGuid() + ".json");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("MAHJONG_PREFS", prefs);
        Environment.SetEnvironmentVariable("MAHJONG_VARIANT", null);
        EngineHost.Reset();
        // As in a new process: the game's static events have no listeners and its static states
        // (enums) are at their first value.
        foreach (var f in typeof(Director).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
        {
            if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsEnum))
            {
                f.SetValue(null, f.FieldType.IsEnum ? Activator.CreateInstance(f.FieldType) : null);
            }
        }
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
