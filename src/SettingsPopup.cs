/*
 * Runs the settings popup with three tabbed sections: account actions (login, logout, hero change,
 * promo code, feedback), audio volumes and control mode, and credits. Show fills each section from
 * current state and opens the account tab; HidePopup closes it and then calls the callback passed
 * to Show. Control mode persists in PlayerPrefs through two static helpers that work without an
 * instance, and saving also reports to ConnectionManager whether the command pad was chosen, as an
 * A/B group value. Login and logout requests go to ConnectionManager and finish in the connection
 * callbacks, which refresh the account text or change scene.
 */
using System;

using UnityEngine;
using MiniJSON;

using Connection;
using CymeVik;

public class SettingsPopup : MonoBehaviour
{
    private const string PREFS_CURRENT_CONTROLL_MODE = "ControlMode";
    
    public GameObject AccountContainer;
    public GameObject GameSettingsContainer;
    public GameObject CreditsContainer;
    
    public GameObject AccountTabObject;
    public GameObject GameSettingsTabObject;
    public GameObject CreditsTabObject;
    
    public ConfirmationPopUp LoginWarningPopup;
    
    public UIButton LogoutButton;
    public UIButton FacebookLoginButton;
    public UIButton ChangeHeroButton;
    public UILabel AccountInfoLabel;

    public UIButton PromocodeButton;
    public EnterPromocodePopup PromocodePopup;

    public UISlider MusicVolumeSlider;
    public UISlider SoundVolumeSlider;
    
    public UIToggle ControlModeJoystik;
    public UIToggle ControlModeCommandpad;
    
    private Action CloseCallback;
    
    private GamepadController.ControllMode SelectedCtrlMode; 
    
    private enum Section
    {
        Account,
        GameSettings,
        Credits
    }

    public static void SaveControlMode(GamepadController.ControllMode newMode)
    {
        // Stored as the enum's integer value and saved immediately, then mirrored as a bool A/B
        // group value: true for Commandpad, false otherwise.
        PlayerPrefs.SetInt(PREFS_CURRENT_CONTROLL_MODE, (int) newMode);
        PlayerPrefs.Save();

        ConnectionManager.Instance.SetABGroupValue(ConnectionManager.ABGroups.DefaultControlMode,
            newMode == GamepadController.ControllMode.Commandpad);
    }
    
    public static GamepadController.ControllMode GetSavedControlMode()
    {
        // Returns ControllMode.Count when nothing has been saved yet, so callers must treat Count
        // as "no mode chosen". In that case InitGameSettings leaves both mode toggles off.
        return (GamepadController.ControllMode)
            PlayerPrefs.GetInt(PREFS_CURRENT_CONTROLL_MODE, (int)GamepadController.ControllMode.Count);
    }
    
    public void Show()
    {
        Show(null);
    }
    
    public void Show(Action closeCallback)
    {
        // The callback is replaced on every Show, so the plain Show overload clears any earlier
        // callback.
        CloseCallback = closeCallback;
        
        gameObject.SetActive( true );
        InitAccountInfo();
        InitGameSettings();
        InitCredits();
        ShowSection(Section.Account, true);
    }

    public void HidePopup()
    {
        gameObject.SetActive(false);
        // The object is deactivated before the callback runs, so the callback sees the popup
        // already closed.
        if (CloseCallback != null)
        {
            CloseCallback();
        }
    }

    public static void SendFeedback()
    {
        string email = "feedback@studio.example";
        string subject = WWW.EscapeURL(Localization.LocalizedString("UI_FEEDBACK_EMAIL_SUBJECT")).Replace("+", "%20");
        
        string body = WWW.EscapeURL(String.Format(Localization.LocalizedString("UI_FEEDBACK_EMAIL_BODY"),
                                              ConnectionManager.ClientFullVersion,
                                              ConnectionManager.Instance.GetServerVersionString(),
                                              PlayerInfo.Instance.PlayerName)).Replace("+", "%20");
        
        Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
    }

    #region Unity callbacks
    
    protected void Awake()
    {
        // The promo code popup starts inactive and is opened only through OnPromocodeButtonClick.
        PromocodePopup.gameObject.SetActive(false);
    }

    #endregion

    #region Private metods

    /// <summary>
    /// updateTabs is false when a tab toggle triggered the call, because that toggle already holds
    /// the new state. Changing hero is disabled while the character select scene is loaded.
    /// </summary>
    private void ShowSection(Section section, bool updateTabs)
    {
        if (updateTabs)
        {
            AccountTabObject.GetComponent<UIToggle>().value = (section == Section.Account);
            GameSettingsTabObject.GetComponent<UIToggle>().value = (section == Section.GameSettings);
            CreditsTabObject.GetComponent<UIToggle>().value = (section == Section.Credits);
        }
        
        AccountContainer.SetActive(section == Section.Account);
        GameSettingsContainer.SetActive(section == Section.GameSettings);
        CreditsContainer.SetActive(section == Section.Credits);
        
        ChangeHeroButton.isEnabled = Application.loadedLevelName != SceneLoader.CharacterSelectSceneName;
    }

    private void InitAccountInfo()
    {
        // Guests may link the Facebook login but not log out; other account types get the
        // opposite.
        FacebookLoginButton.isEnabled = (ConnectionManager.Instance.CurrentAuthType == ConnectionManager.AuthType.Guest);
        AccountInfoLabel.text = String.Format(Localization.LocalizedString("UI_SETTINGS_POPUP_ACCOUNT_INFO"),
                                              ConnectionManager.ClientFullVersion,
                                              ConnectionManager.Instance.GetServerVersionString(),
                                              ConnectionManager.Instance.GetPlayerId());
        LogoutButton.isEnabled = (ConnectionManager.Instance.CurrentAuthType != ConnectionManager.AuthType.Guest);
    }

    private void InitGameSettings()
    {
        // Without an AudioManager the sliders show full volume (1.0), and the change handlers
        // below write nothing back.
        MusicVolumeSlider.value = AudioManager.Instance ? AudioManager.Instance.MusicVolume : 1.0f;
        SoundVolumeSlider.value = AudioManager.Instance ? AudioManager.Instance.SoundVolume : 1.0f;

        SelectedCtrlMode = GetSavedControlMode();
        ControlModeJoystik.value = (SelectedCtrlMode == GamepadController.ControllMode.Joystick);
        ControlModeCommandpad.value = (SelectedCtrlMode == GamepadController.ControllMode.Commandpad);
    }
    
    private void InitCredits()
    {
    }

    private void DoLogout()
    {
        ConnectionManager.Instance.Logout(new ConnectionHandlerContext(onLoggedOut));
    }

    #endregion

    #region Callbacks
    
    public void OnCloseButtonClick()
    {
        HidePopup();
    }

    public void OnTabSelected(UIToggle toggleObject)
    {
        // Toggle callbacks also fire when a tab turns off, so only the tab being switched on is
        // handled.
        if (toggleObject.value == true)
        {
            Section section = toggleObject.gameObject == AccountTabObject        ? Section.Account      :
                              toggleObject.gameObject == GameSettingsTabObject   ? Section.GameSettings :
                              toggleObject.gameObject == CreditsTabObject        ? Section.Credits      : (Section)(-1);

            // An unmatched toggle is logged and still passed on as (Section)(-1). That matches no
            // section, so every container is hidden.
            if (section == (Section)(-1))
            {
                Debug.LogError("Unknown tab toggle object (name='" + toggleObject.gameObject.name + "')");
            }
                
            ShowSection(section, false);
        }
    }

    public void OnMusicVolumeValueChanged()
    {
        if (AudioManager.Instance)
            AudioManager.Instance.MusicVolume = MusicVolumeSlider.value;
    }

    public void OnSoundVolumeValueChanged()
    {
        if (AudioManager.Instance)
            AudioManager.Instance.SoundVolume = SoundVolumeSlider.value;
    }

    public void OnLogoutButtonClick()
    {
        // For a guest, logout needs a confirmation first, and DoLogout runs only when the user
        // accepts.
        if (ConnectionManager.Instance.CurrentAuthType == ConnectionManager.AuthType.Guest)
        {
            PopupWindowManager.Instance.ConfirmationPopup.Show(
                new ConfirmationPopUp.ConfirmationPopUpContext(
                    Localization.LocalizedString("UI_SETTINGS_POPUP_CONFIRM_LOGOUT_FROM_GUEST_HEADER"),
                    Localization.LocalizedString("UI_SETTINGS_POPUP_CONFIRM_LOGOUT_FROM_GUEST_MESSAGE"),
                    (bool result) =>
                    {
                        if (result)
                        {
                            DoLogout();
                        }
                    }));
        }
        else
        {
            DoLogout();
        }
    }

    public void OnFacebookLoginButtonClick()
    {
        ConnectionManager.Instance.LoginFacebook(new LoginFacebookContext(OnFacebookLoginDone, false));
    }
    
    public void OnChangeHeroButtonClick()
    {
        // Sets CurrentTierToLoad to -1 before leaving for character select.
        MainMenuMapLoader.CurrentTierToLoad = -1;
        SceneLoader.LoadScene(SceneLoader.CharacterSelectSceneName);
    }
    
    public void OnFeedbackButtonClick()
    {
        SendFeedback();
    }

    public void OnPromocodeButtonClick()
    {
        PromocodePopup.Show();
    }
    
    public void onControlModeSelected()
    {
        // The mode is read from the joystick toggle alone, so any state where it is off counts as
        // Commandpad. Saving and the A/B report happen only when the mode actually changes.
        GamepadController.ControllMode newMode = ControlModeJoystik.value
                                            ? GamepadController.ControllMode.Joystick
                                            : GamepadController.ControllMode.Commandpad;
        if (newMode != this.SelectedCtrlMode)
        {
            this.SelectedCtrlMode = newMode;
            SaveControlMode(newMode);
        }
    }
    
    #endregion

    #region Connection callbacks

    private void OnFacebookLoginDone(ConnectionHandlerContext ctx)
    {
        // Account info is refreshed whatever the outcome. Only the "user exists" failure offers a
        // retry, which passes true to LoginFacebookContext as a forced login.
        InitAccountInfo();
        
        if (!ctx.Success && ctx.ErrorCode == ErrorCode.RegisterFailedUserExists)
        {
            LoginWarningPopup.Show(
                new ConfirmationPopUp.ConfirmationPopUpContext(
                    Localization.LocalizedString("UI_SETTINGS_POPUP_CONFIRM_REBIND_FACEBOOK_ACCOUNT_HEADER"),
                    Localization.LocalizedString("UI_SETTINGS_POPUP_CONFIRM_REBIND_FACEBOOK_ACCOUNT_MESSAGE"),
                    (bool result) =>
                    {
                        if (result)
                        {
                            DoForceLoginFacebook();
                        }
                    }));
        }
    }

    private void DoForceLoginFacebook()
    {
        ConnectionManager.Instance.LoginFacebook(new LoginFacebookContext(OnForcedFacebookLoginDone, true));
    }

    private void OnForcedFacebookLoginDone(ConnectionHandlerContext ctx)
    {
        InitAccountInfo();
    }

    private void onLoggedOut(ConnectionHandlerContext ctx)
    {
        // Returns to the login scene regardless of whether the logout context reports success.
        SceneLoader.LoadScene(SceneLoader.LoginScreenSceneName);
    }
    
    #endregion
}
