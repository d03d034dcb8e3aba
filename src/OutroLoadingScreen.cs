/*
 * Loading screen that waits for the player. Once the target scene loads, it swaps the loading
 * indicator for the ready one, and the ready button then finishes through OnReadyToPlay.
 */
using UnityEngine;

public class OutroLoadingScreen : BaseLoadingScreen
{
    public const string PrefabName = "OutroLoadingScreen";
    public GameObject ReadyIndicator;
    public GameObject LoadingIndicator;

    bool isReady;

    protected override void OnSceneLoaded()
    {
        isReady = true;

        if (LoadingIndicator)
        {
            LoadingIndicator.SetActive(false);
        }
        if (ReadyIndicator)
        {
            ReadyIndicator.SetActive(true);
        }
    }

    public void OnReadyButtonClick()
    {
        if (isReady)
        {
            OnReadyToPlay();
        }
    }
}
