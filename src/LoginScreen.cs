/*
 * Runs the login screen. After the intro animation it shows Play and Login to a player who has not
 * passed the first tutorial, and otherwise tries an automatic login. Automatic, Facebook and guest
 * logins all end in OnLoginDone, which logs the result and on success goes on to the main menu,
 * hero auto-creation or character select. Once the first tutorial is passed, failures and a closed
 * login popup fall back to automatic login.
 */
using UnityEngine;

public class LoginScreen : MonoBehaviour
{
    public GameObject PlayButton;
    public GameObject LoginButton;

    public GameObject LoginTypePopup;

    public GameObject IntroAnimation;

    protected void Awake()
    {
        // The buttons and the login popup stay hidden until the intro animation finishes.
        PlayButton.SetActive(false);
        LoginButton.SetActive(false);
        LoginTypePopup.SetActive(false);
    }

    protected void Start()
    {
        if (AudioManager.Instance)
        {
            AudioManager.Instance.UISoundList = this.gameObject.GetComponent<UISoundList>();
        }

        IntroAnimation.SetActive(true);

        Advertisements.CacheInterstitial(Advertisements.InterstitialType.Startup);

        Connection.ConnectionManager.Instance.LogScreen("Login");

        PurchaseManager.Instance.CheckTransactions();

        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate((bool success) => { });
    }

    public void onIntroAnimationFinished()
    {
        if (!Tutorial.TutorialManager.IsFistTutorialPassed())
        {
            PlayButton.SetActive(true);
            LoginButton.SetActive(true);
        }
        else
        {
            DoAutoLogin();
            PlayButton.SetActive(false);
            LoginButton.SetActive(false);
        }
    }

    private void OnLoginDone(Connection.ConnectionHandlerContext context)
    {
        // The login type for analytics comes from the context's type; any context that is neither
        // Facebook nor guest counts as AutoLogin.
        string loginType = (context is Connection.LoginFacebookContext) ?
            "Facebook" : (context is Connection.RegisterGuestContext) ? "Guest" : "AutoLogin";

        if (context.Success)
        {
            Connection.ConnectionManager.Instance.LogEvent("Login", "LoginSuccess", loginType, 0);
                
            onLoginFinish(true);
        }
        else
        {
            Connection.ConnectionManager.Instance.LogEvent("Login", "LoginFailed", loginType, 0);

            ShowLoginTypePopup();
        }
    }

    public void OnPlayButtonClick()
    {
        // Play starts the tutorial only for a player who has not passed it. A new player is given
        // a tutorial hero, which is made active as the last hero in the list.
        if (!Tutorial.TutorialManager.IsFistTutorialPassed())
        {
            Connection.ConnectionManager.Instance.LogEvent("Tutorial", "StartWelcome", string.Empty, 0);

            PlayerInfo.HACK_CreateNewPlayer();
            HeroStats stats = HeroStats.CreateTutorialHero();
            PlayerInfo.Instance.Heroes.Add(stats);
            PlayerInfo.Instance.HACK_SetActiveHero(PlayerInfo.Instance.Heroes.Count - 1);

            GameLoader.StartTutorialMission();
        }
    }

    public void OnLoginButtonClick()
    {
        ShowLoginTypePopup();
    }

    public void ShowLoginTypePopup()
    {
        Connection.ConnectionManager.Instance.LogEvent("Login", "ShowLoginPopup", string.Empty, 0);
        LoginTypePopup.SetActive(true);
    }

    private void OnPurchaseManagerInitialized()
    {
        Connection.ConnectionManager.Instance.HideLoader();
        Connection.ConnectionManager.Instance.LogEvent("Application", "PurchaseManagerInitialized", string.Empty, 0);
        SceneLoader.LoadScene("MainMenu", "MainMenuLoadingScreen");
    }

    private void onLoginFinish(bool success)
    {
        if (success)
        {
            PlayButton.SetActive(false);

            // A successful login marks the first tutorial as passed, so later starts go straight
            // to automatic login.
            if (!Tutorial.TutorialManager.IsFistTutorialPassed())
            {
                Tutorial.TutorialManager.SetFistTutorialPassed();
            }

            // A player with an active hero goes to the main menu once the purchase manager
            // finishes initializing. A player with no heroes in the auto-create group gets a hero
            // made for them, and anyone else goes to character select.
            if (PlayerInfo.HasActiveHero)
            {
                Connection.ConnectionManager.Instance.ShowLoader();
                // OnInitialized is set before InitializeAfterLogin so the scene change comes from
                // that callback, with the loader shown until then.
                PurchaseManager.Instance.OnInitialized = OnPurchaseManagerInitialized;
                PurchaseManager.Instance.InitializeAfterLogin();
            }
            else if (Connection.ConnectionManager.Instance.GetABGroupValue(Connection.ConnectionManager.ABGroups.AutoCreateHero)
                && PlayerInfo.Instance != null && PlayerInfo.Instance.Heroes.Count == 0)
            {
                AutoCreateHero();
            }
            else
            {
                SceneLoader.LoadScene("CharacterSelect", null);
            }
        }
        else if(Tutorial.TutorialManager.IsFistTutorialPassed())
        {
            // After a failure, a player who has passed the first tutorial retries automatic login.
            DoAutoLogin();
        }
    }

    public void OnToSButtonClick()
    {
        Debug.LogWarning("OnToSButtonClick : Not implemented yet!");
    }

    public void OnPrivacyButtonClick()
    {
        Debug.LogWarning("OnPrivacyButtonClick : Not implemented yet!");
    }

    public void DoAutoLogin()
    {
        // Without a stored auth type, the login choice popup is shown. Closing that popup calls
        // onLoginFinish(false), which leads back here.
        if (Connection.ConnectionManager.Instance.CurrentAuthType != Connection.ConnectionManager.AuthType.None)
        {
            Connection.ConnectionManager.Instance.LogEvent("Login", "AutoLoginStart", string.Empty, 0);

            Connection.ConnectionManager.Instance.AutoLogin(new Connection.AutoLoginContext(OnLoginDone));
        }
        else
        {
            ShowLoginTypePopup();
        }
    }

    public void DoLoginFacebook()
    {
        Connection.ConnectionManager.Instance.LogEvent("Login", "LoginFacebookStart", string.Empty, 0);

        Connection.ConnectionManager.Instance.LoginFacebook(new Connection.LoginFacebookContext(OnLoginDone));
    }

    public void DoLoginGuest()
    {
        Connection.ConnectionManager.Instance.LogEvent("Login", "CreateGuestStart", string.Empty, 0);

        Connection.ConnectionManager.Instance.RegisterGuest(new Connection.RegisterGuestContext(OnLoginDone));
    }

    public void HideLoginTypePopup()
    {
        LoginTypePopup.SetActive(false);
        // Closing the popup counts as a failed login.
        onLoginFinish(false);
    }

    private void AutoCreateHero()
    {
        Connection.ConnectionManager.Instance.CreateHero(new Connection.CreateHeroContext(AutoCreateHeroSelectName(), PlayerInfo.HeroId.Viking, OnAutoCreateHeroDone));
    }

    private string AutoCreateHeroSelectName()
    {
        // Random.Range with ints excludes the upper bound, so one of four name keys, with suffix 0
        // to 3, is picked.
        string stringID = string.Format("AUTO_CREATE_HERO_NAME_{0}", Random.Range(0, 4));
        return CymeVik.Localization.LocalizedString(stringID);
    }

    private void OnAutoCreateHeroDone(Connection.ConnectionHandlerContext ctx)
    {
        // The hero-creation result is handed on as a login result, so it is routed again through
        // onLoginFinish.
        onLoginFinish(ctx.Success);
    }
}
