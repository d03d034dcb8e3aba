using Connection;
using ConnectionLayer.ConnectionLocal;
using UnityEngine;
using Xunit;

/// <summary>
/// A started game on the local server: the LoginScreen scene's connection object (a
/// LocalConnection, ConnectionManager.Instance) with a player logged in as a guest.
/// </summary>
public abstract class Game : World
{
    protected readonly ConnectionManager Server;
    ConnectionHandlerContext finished;

    protected Game()
    {
        Server = Scenes.BuildConnection();
        PlayerLoop.Step();
        Request(new RegisterGuestContext(OnFinished), Server.RegisterGuest);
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
