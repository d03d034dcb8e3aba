/*
 * Central HUD for a gameplay session. Awake picks the tablet or phone gamepad, AttachPlayer resets
 * per-hero state, and the setters forward health, progress, timer and kill-counter values to their
 * widgets. Input queries combine keyboard keys with the active gamepad and report nothing while
 * the gamepad is disabled. Auto-battle and control-mode changes both go through SetControls, which
 * logs them, saves the control mode and passes the combined mode to the gamepad and the attached
 * hero.
 */
using UnityEngine;
using CymeVik;
using Connection;

public class HudController : MonoBehaviour
{    
    public GamepadController GamepadTablet;
    public GamepadController GamepadPhone;
    public HudDropItemContainer dropItemsContainer;
    public GameObject EnemiesIndicatorsContainer;
    public HeroHealthAttention HeroHealthAttention;
	
    public UITexture PlayerIconTexture;
	public UIProgressBar PlayerHealthBar;
	public UILabel PlayerHealthLabel;
    public GameObject GoNextRoomIndicator;
    public UIButton GoNextRoomButton;
    public UISprite PlayerHealthHitOverlay;
    public UIToggle AutoBattleToggler;
	
    public GameObject GameProgressContainer;
    public HudGameProgressBar gameProgressBar;
    public GameObject GameCountersContainer;
    public UILabel GameTimerText;
    public UILabel KillCounterText;

    public GameObject RightConteiner;
    public GameObject LeftConteiner;
    public GameObject CenterConteiner;
    public GameObject DropItemsConteiner;

    public GameObject PauseButton;

    public HudStatusesIconsContainer StatusesIcons;

    public bool SelectedAIMode = false;
    public GamepadController.ControllMode SelectedControllMode { get; private set; }

    float playerHealth = 0;
    float playerMaxHealth = 1;

    BaseHeroController playerController = null;
	
    public GamepadController Gamepad { get; private set; }

	// Use this for initialization
	void Awake ()
    {
        // Only the gamepad matching the device type stays active, and Gamepad must be set before
        // Reset because Reset calls SelectControllMode on it.
        Gamepad = Utility.IsTablet ? GamepadTablet.GetComponent<GamepadController>() : GamepadPhone.GetComponent<GamepadController>();

        GamepadTablet.gameObject.SetActive(Utility.IsTablet);
        GamepadPhone.gameObject.SetActive(!Utility.IsTablet);
        Reset();     
	}

    /// <summary>
    /// Clears per-hero state: it detaches the hero, recycles drop effects, zeroes the progress bar,
    /// turns auto-battle off and restores the saved control mode, falling back to Joystick when
    /// none was saved.
    /// </summary>
    public void Reset()
    {
        this.playerController = null;

        dropItemsContainer.Reset();
        gameProgressBar.SetProgress(0, 0);
        ShowMoveNextRoomIndicator(false);
		
		// AI
		SelectedAIMode = false;
		AutoBattleToggler.value = false;
        SelectedControllMode = SettingsPopup.GetSavedControlMode();
        if (SelectedControllMode == GamepadController.ControllMode.None)
        {
            SelectedControllMode = GamepadController.ControllMode.Joystick;    
        }
        // SelectedAIMode was just set to false, so this always selects the saved or default
        // control mode.
        this.Gamepad.SelectControllMode(SelectedAIMode ? GamepadController.ControllMode.AI : SelectedControllMode, SelectedAIMode);
    }

    public void SetupAutoBattleButton(bool enabled)
    {
        AutoBattleToggler.gameObject.SetActive(enabled);
        // Whether shown or hidden, the toggle starts unchecked.
        AutoBattleToggler.value = false;
    }
	
    public void AttachPlayer(BaseHeroController player)
    {
        // Reset runs first so nothing from a previous hero remains; the health bar is then filled
        // from the new hero.
        Reset();

        playerController = player;
        Gamepad.AttachPlayer(player);

        InitPlayerHealthBar();
    }

    public void SetGameTimer(int seconds)
    {
        // Negative seconds are clamped to zero before formatting into the localized template.
        GameTimerText.text = string.Format(CymeVik.Localization.LocalizedString("UI_GAMEPLAY_HUD_SURVIVAL_SECONDS"), Utility.TimeToString(Mathf.Max(0, seconds)));
    }

    public void SetKillCounter(int count)
    {
        KillCounterText.text = string.Format(CymeVik.Localization.LocalizedString("UI_GAMEPLAY_HUD_SURVIVAL_KILLS"), Mathf.Max(0, count));
    }

    /// <summary>
    /// Each Get...ButtonPressed query follows the same order: nothing while the gamepad is
    /// disabled, then a held keyboard key (J here; K, L, Space and Return for the others), then the
    /// gamepad's own state.
    /// </summary>
    public bool GetAttackButtonPressed()
    {
        if (Gamepad.Disable)
        {
            return false;
        }

        //keyboard
        if (Input.GetKey(KeyCode.J))
        {
            return true;
        }
        
        //gamepad/touch simulate
        if (Gamepad)
        {
            return Gamepad.GetAttackButtonPressed();
        }
        return false;
    }

    public bool GetSpecial1ButtonPressed()
    {
        if (Gamepad.Disable)
        {
            return false;
        }
        //keyboard
        if (Input.GetKey(KeyCode.K))
        {
            return true;
        }
        //gamepad/touch simulate
        if (Gamepad)
        {
            return Gamepad.GetSpecial1ButtonPressed();
        }
        return false;
    }
    public bool GetSpecial2ButtonPressed()
    {
        if (Gamepad.Disable)
        {
            return false;
        }

        //keyboard
        if (Input.GetKey(KeyCode.L))
        {
            return true;
        }
        //gamepad/touch simulate
        if (Gamepad)
        {
            return Gamepad.GetSpecial2ButtonPressed();
        }
        return false;
    }

    public bool GetSpecial3ButtonPressed()
    {
        if (Gamepad.Disable)
        {
            return false;
        }

        //keyboard
        if (Input.GetKey(KeyCode.Space))
        {
            return true;
        }
        //gamepad/touch simulate
        if (Gamepad)
        {
            return Gamepad.GetSpecial3ButtonPressed();
        }
        return false;
    }

    public bool GetSpecialExButtonPressed()
    {
        if (Gamepad.Disable)
        {
            return false;
        }

        //keyboard
        if (Input.GetKey(KeyCode.Return))
        {
            return true;
        }
        //gamepad/touch simulate
        if (Gamepad)
        {
            return Gamepad.GetSpecialExButtonPressed();
        }
        return false;
    }

    public Vector3 GetJoystickOffset()
    {
        if (Gamepad.Disable)
        {
            return Vector3.zero;
        }

        //keyboard & mouse
        Vector3 joystickPosition = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));

        //joystick
        if(joystickPosition.sqrMagnitude < 0.0001f && this.Gamepad != null)
        {
            // Reached only when the keyboard axes are near zero. For example, axes (0.005, 0) give
            // a squared length of 0.000025, which is under 0.0001, so the on-screen joystick
            // replaces them.
            joystickPosition = this.Gamepad.GetJoystickOffset();
        }

        return joystickPosition;
    }

    /// <summary>
    /// Only the current health changes; the maximum stays as InitPlayerHealthBar set it.
    /// </summary>
    public void SetPlayerHealth(float health)
    {
        playerHealth = health;
        updatePlayerBars();
    }

    //game progress information
    public void InitGameProgress(int totalRooms)
    {
        gameProgressBar.Init(totalRooms);
    }

    public void SetGameProgress(int room, float value)
    {
        gameProgressBar.SetProgress(room, value);
    }

    //go to next room indicator
    public void ShowMoveNextRoomIndicator(bool show)
    {
        GoNextRoomIndicator.SetActive(show);
    }

    public void ShowGameProgress()
    {
        // Progress and counters share one HUD slot, so exactly one of the two containers is shown.
        GameCountersContainer.SetActive(false);
        GameProgressContainer.SetActive(true);
    }

    public void ShowGameCounters()
    {
        GameCountersContainer.SetActive(true);
        GameProgressContainer.SetActive(false);
        SetKillCounter(0);
    }

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// IsEnabled records the last requested visibility, and the gamepad and every HUD region follow
    /// it together.
    /// </summary>
    public void SetHudVisibility(bool visibility)
    {
        IsEnabled = visibility;

        Gamepad.gameObject.SetActive(visibility);
        EnemiesIndicatorsContainer.gameObject.SetActive(visibility);
        RightConteiner.SetActive(visibility);
        LeftConteiner.SetActive(visibility);
        CenterConteiner.SetActive(visibility);
        DropItemsConteiner.SetActive(visibility);
    }

    public void SetAutoBattleButtonVisibility(bool visibility)
    {
        AutoBattleToggler.gameObject.SetActive(visibility);
    }

    public void SetSettingsButtonVisibility(bool visibility)
    {
        PauseButton.gameObject.SetActive(visibility);
    }

    public void InitPlayerHealthBar()
    {
        // Without an attached hero, the bar keeps its previous values.
        if (playerController)
        {
            playerMaxHealth = playerController.MaxHealth;
            playerHealth = playerController.Health;
            HeroStats.LoadIcon(playerController.HeroStats.HeroId, playerController.HeroStats.IconId, PlayerIconTexture);
            updatePlayerBars();
        }        
    }

    void updatePlayerBars()
    {
        if (this.PlayerHealthBar != null)
        {
            // playerMaxHealth starts at 1, so this ratio is defined before any hero is attached.
            this.PlayerHealthBar.value = this.playerHealth / this.playerMaxHealth;
        }

        // The label rounds up and shows negative health as 0, so health 12.3 of 100 reads
        // "13/100".
        this.PlayerHealthLabel.text = Mathf.CeilToInt(Mathf.Max(0, this.playerHealth)) + "/" + Mathf.CeilToInt(this.playerMaxHealth);
        this.HeroHealthAttention.UpdateHealthValue(playerHealth / playerMaxHealth);
    }    

    public void onGamePauseButtonClick()
    {
        ConnectionManager.Instance.LogEvent("Mission", "OptionsPressed", GameLoader.CurrentMissionData.MissionId);
        GameLoader.Game.UI.pausePopup.Show();
    }

	/// <summary>
	/// Changes only the control mode and keeps the current auto-battle setting.
	/// </summary>
	public void SetControlMode(GamepadController.ControllMode mode)
    {  
        SetControls(SelectedAIMode, mode);
    }
	
    public void OnAutoBattleToggled()
    {
        bool newAIMode = AutoBattleToggler.value;
        SetControls(newAIMode, SelectedControllMode);
    }

    /// <summary>
    /// Nothing happens when neither value changes, so repeated calls do not log or save again.
    /// While AI mode is on, the gamepad gets the AI mode, but the chosen control mode is still
    /// saved for later.
    /// </summary>
    void SetControls(bool aiMode, GamepadController.ControllMode controlMode)
    {
        if (SelectedAIMode != aiMode || SelectedControllMode != controlMode)
        {
            if (SelectedAIMode != aiMode)
            {
                ConnectionManager.Instance.LogEvent("Mission", aiMode ? "AutobattleOn" : "AutobattleOff", "");
                SelectedAIMode = aiMode;
            }
            if (SelectedControllMode != controlMode)
            {
                ConnectionManager.Instance.LogEvent("Mission", "SelectControlMode", controlMode.ToString());
                SelectedControllMode = controlMode;
                // Only the control mode is persisted; Reset always turns auto-battle back off.
                SettingsPopup.SaveControlMode(controlMode);
            }
            
            Gamepad.SelectControllMode(SelectedAIMode ? GamepadController.ControllMode.AI : SelectedControllMode, aiMode);

            // A dead hero is not switched; only the gamepad is updated.
            if (playerController && !playerController.IsDead())
            {
                playerController.SetAIMode(aiMode);
            }
        }
    }

    public void OnGotoNextRoomButtonClick()
    {
        // The request goes to the hero's input controller only while a living hero with one is
        // attached.
        if (playerController && !playerController.IsDead() && playerController.InputController)
        {
            playerController.InputController.GotoNextRoom();
        }
    }
}
