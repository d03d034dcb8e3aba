/*
 * Holds the gameplay screen's popups and HUD; on Start it hides the pause, game-over and start
 * popups and shows only the HUD.
 */
using UnityEngine;

public class GameplayUI : MonoBehaviour
{
    public StartMissionPopup startPopup;
    public IngamePausePopup pausePopup;
    public GameResultsPopup gameoverPopup;
    public HudController HUD;
    public Transform CutsceneBubblesContainer;
    public GameObject CutsceneBubblePrefab;

    private void Start()
    {
        pausePopup.gameObject.SetActive(false);
        gameoverPopup.gameObject.SetActive(false);
        startPopup.gameObject.SetActive(false);
        HUD.gameObject.SetActive(true);
    }
}
