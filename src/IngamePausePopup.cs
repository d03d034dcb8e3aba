/*
 * Pauses the game when first opened and restores the previous pause state on resume. Opening also
 * syncs the volume sliders and control-mode toggles from the audio manager and HUD. Slider and
 * toggle events write the values back, and giving up stops the music and ends the mission.
 */
using UnityEngine;

public class IngamePausePopup : MonoBehaviour
{
	public UISlider musicVolumeSlider;
	public UISlider soundVolumeSlider;
	public GameObject Cheat_WinButton;
	public UIToggle ControlModeJoystik;
	public UIToggle ControlModeCommandpad;
	public GameObject ControlModeSection;
	public bool ControlModeEnabled = true;

	private bool gameWasStopped;

	void Awake()
	{
		Cheat_WinButton.SetActive( Utility.CheatsEnabled() );
	}
	
	public void Show()
	{
        // The prior pause state is captured only on the first opening, so calling Show again while
        // open does not overwrite it with true.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
            gameWasStopped = GameLoader.Game.IsPaused();
            GameLoader.Game.SetPaused(true);
        }


		// Without an audio manager, the sliders show full volume.
		musicVolumeSlider.value = AudioManager.Instance ? AudioManager.Instance.MusicVolume : 1;
		soundVolumeSlider.value = AudioManager.Instance ? AudioManager.Instance.SoundVolume : 1;

		GamepadController.ControllMode controlMode = GameLoader.Game.UI.HUD.SelectedControllMode;
		ControlModeJoystik.value = (controlMode == GamepadController.ControllMode.Joystick);
		ControlModeCommandpad.value = (controlMode == GamepadController.ControllMode.Commandpad);
		ControlModeSection.SetActive(ControlModeEnabled);
		
	}
	
	public void onReplayButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionSettingsResume", GameLoader.CurrentMissionData.MissionId);

		gameObject.SetActive(false);
		// The game resumes only if it was running when the popup opened.
		if(!gameWasStopped)
		{
			GameLoader.Game.SetPaused(false);
		}
	}

	public void onGiveUpButtonClick()
	{
		Connection.ConnectionManager.Instance.LogEvent("Mission", "MissionSettingsRetire", GameLoader.CurrentMissionData.MissionId);

		gameObject.SetActive(false);
		if (AudioManager.Instance)
		{
			AudioManager.Instance.StopMusic();
		}

		GameLoader.Game.GiveUp();
	}
	
	public void onMusicVolumeChanged()
	{
		if (AudioManager.Instance)
		{
			AudioManager.Instance.MusicVolume = musicVolumeSlider.value;
		}
	}
	
	public void onSoundVolumeChanged()
	{
		if (AudioManager.Instance)
		{
			AudioManager.Instance.SoundVolume = soundVolumeSlider.value;
		}
	}

	public void onControlModeSelected()
	{
		var modeJoystik = ControlModeJoystik.value;
		// Only the joystick toggle is read; when it is off, the command pad is used.
		GameLoader.Game.UI.HUD.SetControlMode(modeJoystik ? GamepadController.ControllMode.Joystick : GamepadController.ControllMode.Commandpad);
	}
	
	public void Cheat_OnWinButtonClick()
	{
	}
	
}
