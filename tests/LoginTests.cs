/*
 * Checks the offline first start: Program.Login creates a Local# player and saves it under the
 * "player" PlayerPrefs key. A second login, after the loop and the in-memory player are reset,
 * reads back the same name and the gold added in between.
 */
using Connection;
using UnityEngine;
using Xunit;

public class LoginTests : World
{
    [Fact]
    public void TheFirstLoginCreatesAndSavesAPlayerAndTheNextStartLoadsIt()
    {
        Assert.Equal("LoadingScreen", Program.Login());
        Assert.Equal("CharacterSelect", SceneLoader.SceneToLoad);
        var name = Player.PlayerName;
        Assert.StartsWith("Local#", name);
        Assert.True(PlayerPrefs.HasKey("player"));

        // Progress made after the login is saved with the player.
        int gold = Player.Gold + 1234;
        ConnectionManager.Instance.CheatAddGold(new CheatAddGoldContext(1234, null));
        Assert.True(PlayerLoop.RunUntil(() => Player.Gold == gold, 1000));

        PlayerLoop.Reset();
        PlayerInfo.HACK_CreateNewPlayer();
        Assert.Equal("LoadingScreen", Program.Login());
        Assert.Equal(name, Player.PlayerName);
        Assert.Equal(gold, Player.Gold);
    }
}
