using System;
using System.IO;
using Connection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start for each test: the engine's objects and clocks cleared, and a PlayerPrefs folder
/// of the test's own; requests are sent as the menus send them.
/// </summary>
public abstract class World : IDisposable
{
    protected readonly string DataPath;
    ConnectionHandlerContext finished;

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

    /// <summary>The OnFinishedHandler every request of a test is given.</summary>
    protected void OnFinished(ConnectionHandlerContext context) { finished = context; }

    /// <summary>Sends a request as the menus do and runs the player loop until it has finished.</summary>
    protected T Request<T>(T context, System.Action<T> send) where T : ConnectionHandlerContext
    {
        finished = null;
        send(context);
        Assert.True(PlayerLoop.RunUntil(() => finished != null, 10000), "the request did not finish");
        Assert.Same(context, finished);
        return context;
    }

    protected static PlayerInfo Player { get { return PlayerInfo.Instance; } }
}
