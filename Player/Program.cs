using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: Unity would load the first scene, LoginScreen, and run the scripts in it. This
/// builds that scene's objects, runs the player loop, delivers what the intro animation and the
/// player's taps would deliver, and stops once the login has finished and the next scene is asked
/// for. Usage: Player [--server URL] (with a URL, the online connection talks to that server).
/// </summary>
public static class Program
{
    const int MaxFrames = 50000;

    public static int Main(string[] args)
    {
        int serverArg = Array.IndexOf(args, "--server");
        if (serverArg >= 0) Scenes.ServerUrl = args[serverArg + 1];

        var nextScene = Login();
        if (nextScene == null)
        {
            Console.WriteLine("No next scene was asked for within " + MaxFrames + " frames.");
            return 1;
        }
        Console.WriteLine("Login finished as " + PlayerInfo.Instance.PlayerName + "; next scene: " + SceneLoader.SceneToLoad
            + " (through " + nextScene + "), after " + Time.frameCount + " frames.");
        return 0;
    }

    /// <summary>
    /// Loads the LoginScreen scene and plays it: the intro ends, and before the first tutorial is
    /// passed the player logs in as a guest from the login popup; afterwards the screen logs in on
    /// its own. Returns the scene asked for next, or null if none was within MaxFrames.
    /// </summary>
    public static string Login()
    {
        string nextScene = null;
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) =>
        {
            if (scene.name == SceneLoader.LoginScreenSceneName) Scenes.BuildLoginScreen();
            else nextScene = scene.name;
        };
        SceneManager.sceneLoaded += onLoaded;
        try
        {
            Application.LoadLevel(SceneLoader.LoginScreenSceneName);
            PlayerLoop.Step();

            // The intro animation's last frame tells the login screen that it has ended.
            PlayerLoop.Run(100);
            Scenes.LoginScreen.SendMessage("onIntroAnimationFinished");

            if (Scenes.LoginScreen.LoginButton.activeInHierarchy)
            {
                UICamera.Click(Scenes.LoginScreen.LoginButton);
                UICamera.Click(Scenes.LoginScreen.LoginTypePopup.transform.Find("GuestButton").gameObject);
            }
            PlayerLoop.RunUntil(() => nextScene != null, MaxFrames);
            return nextScene;
        }
        finally
        {
            SceneManager.sceneLoaded -= onLoaded;
        }
    }
}
