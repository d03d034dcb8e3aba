/*
 * Gameplay loading screen that defers readiness. OnSceneLoaded only sets a flag, and Update waits
 * for that flag and for SceneLoader to finish. It then either enters play at once or shows the
 * ready indicator, so the player confirms with the ready button.
 */
using UnityEngine;

public class GameplayLoadingScreen : BaseLoadingScreen
{
    public const string PrefabName = "GameplayLoadingScreen";

    public GameObject LoadingIndicator;
    public GameObject ReadyIndicator;

    bool isReady;
    
    protected override void OnSceneLoaded()
    {
        isReady = true;
    }

    protected void Update()
    {
        if (isReady && SceneLoader.IsSceneLoaderDone)
        {
            // Heroes that can use boosts skip the manual confirmation and start straight away.
            if (PlayerInfo.ActiveHero.CanUseBoosts())
            {
                OnReadyToPlay();
            }
            else
            {
                if (LoadingIndicator)
                {
                    LoadingIndicator.SetActive(false);
                }
                if (ReadyIndicator)
                {
                    ReadyIndicator.SetActive(true);
                }
            }
        }
    }

    public void OnReadyButtonClick()
    {
        if (isReady && SceneLoader.IsSceneLoaderDone)
        {
            OnReadyToPlay();
        }
    }
}
