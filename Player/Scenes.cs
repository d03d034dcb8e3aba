using System;
using Connection;
using ConnectionLayer.ConnectionLocal;
using ConnectionLayer.Obsavo;
using UnityEngine;

/// <summary>
/// Builds in code the objects that Unity would load from the scene files, with the fields the
/// scenes wire. Each object is wired while inactive and then activated, so its Awake sees its
/// fields set, as after a scene load.
/// </summary>
public static class Scenes
{
    /// <summary>Where the online connection finds the game's server; null means the local server.</summary>
    public static string ServerUrl;

    public static LoginScreen LoginScreen { get; private set; }

    static GameObject NewObject(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The connection object of the LoginScreen scene: LocalConnection, or ObsavoConnection pointed
    /// at ServerUrl, with the advertisement managers beside it and its loader and indicators.
    /// </summary>
    public static ConnectionManager BuildConnection()
    {
        var root = NewObject("Connection");
        var ads = root.AddComponent<Advertisements>();
        root.AddComponent<UnityAdsManager>();
        root.AddComponent<ChartBoostManager>();
        ConnectionManager connection;
        if (ServerUrl == null)
        {
            connection = root.AddComponent<LocalConnection>();
        }
        else
        {
            var obsavo = root.AddComponent<ObsavoConnection>();
            ObsavoConnection.HTTPS_HOST_URL = ServerUrl;
            ObsavoConnection.HTTP_HOST_URL = ServerUrl;
            var downloading = NewObject("DownloadingIndicator", root.transform).AddComponent<ConnectionDownloadingIndicator>();
            downloading.ProgressBar = NewObject("ProgressBar", downloading.transform).AddComponent<UIProgressBar>();
            downloading.DownloadingHint = NewObject("DownloadingHint", downloading.transform).AddComponent<UILabel>();
            downloading.ProgressBar.gameObject.SetActive(true);
            downloading.DownloadingHint.gameObject.SetActive(true);
            obsavo.DownoadingInProgress = downloading;
            obsavo.GATracker = root.AddComponent<GoogleAnalyticsV3>();
            obsavo.FBManager = root.AddComponent<FacebookManager>();
            obsavo.RetryPopup = NewObject("RetryPopup", root.transform);
            obsavo.ForceUpdatePopup = NewObject("ForceUpdatePopup", root.transform);
            connection = obsavo;
        }
        connection.ConnectionRoot = root;
        connection.Advertisements = ads;
        connection.FpsIndicatorRoot = NewObject("FpsIndicator", root.transform);
        connection.LoaderObject = NewObject("Loader", root.transform);
        connection.LoaderMeshRenderer = connection.LoaderObject.AddComponent<MeshRenderer>();
        connection.DevelopmentBuildIndicator = NewObject("DevelopmentBuild", root.transform);
        root.SetActive(true);
        return connection;
    }

    /// <summary>
    /// The LoginScreen scene: the connection, the audio and purchase managers, and the login
    /// screen with its buttons, login popup and intro animation.
    /// </summary>
    public static void BuildLoginScreen()
    {
        BuildConnection();

        var audio = NewObject("AudioManager");
        audio.AddComponent<AudioSource>();
        var manager = audio.AddComponent<AudioManager>();
        manager.MusicPlayers = new System.Collections.Generic.List<GRAudioSource>
        {
            NewObject("MusicPlayer1", audio.transform).AddComponent<GRAudioSource>(),
            NewObject("MusicPlayer2", audio.transform).AddComponent<GRAudioSource>(),
        };
        foreach (var player in manager.MusicPlayers) player.gameObject.SetActive(true);
        audio.SetActive(true);

        var purchases = NewObject("PurchaseManager");
        purchases.AddComponent<PurchaseManagerLayer.PurchaseManagerAndroid>();
        purchases.SetActive(true);

        var screen = NewObject("LoginScreen");
        screen.AddComponent<UISoundList>();
        var login = screen.AddComponent<LoginScreen>();
        login.PlayButton = Button("PlayButton", screen.transform, login.OnPlayButtonClick);
        login.LoginButton = Button("LoginButton", screen.transform, login.OnLoginButtonClick);
        login.LoginTypePopup = NewObject("LoginTypePopup", screen.transform);
        Button("GuestButton", login.LoginTypePopup.transform, login.DoLoginGuest).SetActive(true);
        Button("FacebookButton", login.LoginTypePopup.transform, login.DoLoginFacebook).SetActive(true);
        Button("CloseButton", login.LoginTypePopup.transform, login.HideLoginTypePopup).SetActive(true);
        login.IntroAnimation = NewObject("IntroAnimation", screen.transform);
        screen.SetActive(true);
        LoginScreen = login;
    }

    /// <summary>An NGUI button whose click runs the handler, as the scene's EventDelegates do.</summary>
    static GameObject Button(string name, Transform parent, EventDelegate.Callback onClick)
    {
        var go = NewObject(name, parent);
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButton>().onClick.Add(new EventDelegate(onClick));
        return go;
    }
}
