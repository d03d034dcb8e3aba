/*
 * Tests the online client against a GameServer on a local port: guest registration, login and a
 * later login, renames, error answers, retrying after the server was unreachable, and downloading
 * newer settings tables. Most tests build the scene's connection with Connect and drive requests
 * through Request or Program.Login. RequestHandler reaches the game's internal request handler
 * through reflection, so that single URLs can be processed and its error fields read.
 */
using System.Collections;
using System.IO;
using Connection;
using ConnectionLayer.Obsavo;
using StandInServer;
using UnityEngine;
using Xunit;

public class OnlineTests : Online
{
    [Fact]
    public void TheGuestLoginGetsThePlayerTheServerHandsOut()
    {
        var connection = Connect();
        var login = Request(new RegisterGuestContext(OnFinished), connection.RegisterGuest);

        Assert.True(login.Success);
        Assert.Equal(ErrorCode.NoError, login.ErrorCode);
        Assert.True(connection.Connected);
        // The first guest the server hands out gets player id "1" and the name Player#1.
        Assert.Equal("1", connection.GetPlayerId());
        Assert.Equal("Player#1", Player.PlayerName);
        Assert.Empty(Player.Heroes);
        // The guest id kept in PlayerPrefs is what lets a later start log in as the same player.
        Assert.True(PlayerPrefs.GetString("guest_id", "").Length > 0);
    }

    [Fact]
    public void PlayersLoginOnlineAndTheNextStartLogsInAgainAsTheSamePlayer()
    {
        Assert.Equal("LoadingScreen", Program.Login());
        Assert.Equal("CharacterSelect", SceneLoader.SceneToLoad);
        Assert.IsType<ObsavoConnection>(ConnectionManager.Instance);
        Assert.Equal("Player#1", Player.PlayerName);

        // A rename is kept by the server, not by the device.
        var rename = Request(new PlayerRenameContext("Ragnar", OnFinished), ConnectionManager.Instance.PlayerRename);
        Assert.True(rename.Success);

        // The player loop and the in-memory player are reset to act as a new start. The login
        // should then return with the server-kept name Ragnar and id "1".
        PlayerLoop.Reset();
        PlayerInfo.HACK_CreateNewPlayer();
        Assert.Equal("LoadingScreen", Program.Login());
        Assert.Equal("Ragnar", Player.PlayerName);
        Assert.Equal("1", ConnectionManager.Instance.GetPlayerId());
    }

    [Fact]
    public void ARenameComesBackAsAPatchOfThePlayer()
    {
        var connection = Connect();
        Request(new RegisterGuestContext(OnFinished), connection.RegisterGuest);

        var rename = Request(new PlayerRenameContext("Ragnar the Red", OnFinished), connection.PlayerRename);

        Assert.True(rename.Success);
        Assert.Equal(ErrorCode.NoError, rename.ErrorCode);
        Assert.Equal("Ragnar the Red", Player.PlayerName);

        // The next request sends the patched revision and is in sync.
        var friends = Request(new FriendsContext(OnFinished), connection.Friends);
        Assert.True(friends.Success);
        Assert.Empty(friends.friends);
    }

    [Fact]
    public void ANonJsonOrFailedAnswerIsAConnectionError()
    {
        Connect();
        int nobody = GameServer.FreePort();
        // Three failing cases: the root path, an unknown path, and a port where no server is
        // listening.
        foreach (var url in new[] { Server.Url + "/", Server.Url + "/nowhere", "http://127.0.0.1:" + nobody + "/guest" })
        {
            var handler = new RequestHandler();
            handler.Process(url);
            Assert.Equal(ErrorCode.ConnectionError, handler.ErrorCode);
            // Every one of them gives ConnectionError and the result text CONNECTION_ERROR.
            Assert.Equal("CONNECTION_ERROR", handler.ObsavoResult);
        }
    }

    [Fact]
    public void WhenTheServerCannotBeReachedTheLoginWaitsForRetry()
    {
        int port = GameServer.FreePort();
        // No server listens on this port, so the guest registration cannot reach one.
        Scenes.ServerUrl = "http://127.0.0.1:" + port;
        var connection = Connect();
        bool finished = false;
        connection.RegisterGuest(new RegisterGuestContext(context => finished = true));

        // Instead of finishing with an error, the connection shows RetryPopup and holds back the
        // callback.
        Assert.True(PlayerLoop.RunUntil(() => connection.RetryPopup.activeSelf, 10000));
        Assert.False(finished);

        // A server started later on the same port lets the retry button complete the registration
        // and hide the popup.
        using (var late = new GameServer(port, StatsDB.SettingsDBVersion))
        {
            late.Start();
            connection.OnRetryButtonClick();
            Assert.True(PlayerLoop.RunUntil(() => finished, 10000));
            Assert.False(connection.RetryPopup.activeSelf);
            Assert.Equal("Player#1", Player.PlayerName);
        }
    }

    [Fact]
    public void ANewerSettingsVersionIsDownloadedOnceAndPlayedWith()
    {
        // One version above the client's, so the server announces a newer settings set.
        int version = StatsDB.SettingsDBVersion + 1;
        string settings = Path.Combine(DataPath, "SettingsDB");
        using (var newer = new GameServer(GameServer.FreePort(), version))
        {
            newer.Start();
            Scenes.ServerUrl = newer.Url;
            Assert.Equal("LoadingScreen", Program.Login());
            Assert.Equal(version, StatsDB.SettingsDBVersion);
            Assert.True(File.Exists(Path.Combine(settings, "Maps", "MissionsDB.csv")));

            // The next start reads the kept tables; a second download would bring this one back.
            File.Delete(Path.Combine(settings, "Settings.csv"));
            // Tables are reloaded, and the reset loop and new player make the next login act as a
            // fresh start.
            StatsDB.ReloadAll();
            PlayerLoop.Reset();
            PlayerInfo.HACK_CreateNewPlayer();
            Assert.Equal("LoadingScreen", Program.Login());
            Assert.False(File.Exists(Path.Combine(settings, "Settings.csv")));
        }
        // The tests after this one play with the bundled tables.
        Directory.Delete(settings, true);
        StatsDB.ReloadAll();
    }

    /// <summary>ObsavoRequestHandler (internal to the game's assembly), run once through the player loop.</summary>
    class RequestHandler
    {
        /// <summary>
        /// Looked up by name because the type is not visible from this assembly.
        /// </summary>
        static readonly System.Type Type = typeof(ObsavoConnection).Assembly.GetType("ConnectionLayer.Obsavo.ObsavoRequestHandler");
        readonly object handler = System.Activator.CreateInstance(Type);

        /// <summary>
        /// ErrorCode and ObsavoResult are read as public fields of the handler object.
        /// </summary>
        public ErrorCode ErrorCode { get { return (ErrorCode)Type.GetField("ErrorCode").GetValue(handler); } }
        public string ObsavoResult { get { return Type.GetField("ObsavoResult").GetValue(handler).ToString(); } }

        public void Process(string url)
        {
            bool done = false;
            // ProcessRequest(url) returns the request's coroutine body as an IEnumerator.
            var request = (IEnumerator)Type.GetMethod("ProcessRequest").Invoke(handler, new object[] { url });
            // Runs as a coroutine on ConnectionManager.Instance, so a connection object must
            // already exist. The test calls Connect before this.
            ConnectionManager.Instance.StartCoroutine(Run(request, () => done = true));
            // Waits up to 10000 on RunUntil; a request that does not finish fails the test with
            // this message.
            Assert.True(PlayerLoop.RunUntil(() => done, 10000), "the request did not finish");
        }

        static IEnumerator Run(IEnumerator request, System.Action onDone)
        {
            while (request.MoveNext()) yield return request.Current;
            // Reached only once the request enumerator is exhausted.
            onDone();
        }
    }
}
