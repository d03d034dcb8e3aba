using Connection;
using ConnectionLayer.Obsavo;
using StandInServer;
using UnityEngine;
using Xunit;

/// <summary>
/// A start against the stand-in game server: the server listens on a free port of 127.0.0.1, and
/// the LoginScreen scene's connection object is an ObsavoConnection pointed at it (Player's
/// --server switch). The server announces the client's own settings version, so no download is
/// asked for.
/// </summary>
public abstract class Online : World
{
    protected readonly GameServer Server;
    ConnectionHandlerContext finished;

    protected Online()
    {
        Server = new GameServer(GameServer.FreePort(), StatsDB.SettingsDBVersion);
        Server.Start();
        Scenes.ServerUrl = Server.Url;
    }

    public override void Dispose()
    {
        Scenes.ServerUrl = null;
        base.Dispose();
        Server.Dispose();
    }

    /// <summary>The connection object as the scene builds it, started.</summary>
    protected static ObsavoConnection Connect()
    {
        var connection = (ObsavoConnection)Scenes.BuildConnection();
        PlayerLoop.Step();
        return connection;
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
