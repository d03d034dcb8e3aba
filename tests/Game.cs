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

    protected Game()
    {
        Server = Scenes.BuildConnection();
        PlayerLoop.Step();
        Request(new RegisterGuestContext(OnFinished), Server.RegisterGuest);
    }
}
