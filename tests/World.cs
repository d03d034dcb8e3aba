using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start for each test: the engine's objects and clocks cleared, and a PlayerPrefs folder
/// of the test's own.
/// </summary>
public abstract class World : IDisposable
{
    protected readonly string DataPath;

    protected World()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
        PlayerLoop.Reset();
    }

    public virtual void Dispose()
    {
        PlayerLoop.Reset();
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }
}
