/*
 * Base loading-screen behaviour. Start logs the screen view and shows a random localized tip. When
 * a level other than the loading scene loads, OnSceneLoaded runs, and by default it goes straight
 * to OnReadyToPlay.
 */
using UnityEngine;
using Connection;

public class BaseLoadingScreen : MonoBehaviour
{
    public const string DefaultPrefabName = "DefaultLoadingScreen";
    
    public UILabel HintLabel;

    protected virtual void Start()
    {
        ConnectionManager connection = ConnectionManager.Instance;
        if (connection)
        {
            connection.LogScreen("LoadingScreen");
        }

        if (HintLabel != null)
        {
            HintLabel.text = CymeVik.Localization.GetRandomLoadingTip();
        }
    }

    protected virtual void OnReadyToPlay()
    {
        SceneLoader.onReadyToPlay();
        // Destroys the parent of this object, and so this object with it, before unused assets are
        // released.
        Destroy(this.transform.parent.gameObject);
        Resources.UnloadUnusedAssets();
    }

    protected virtual void OnSceneLoaded()
    {
        OnReadyToPlay();
    }

    protected void OnLevelWasLoaded(int level)
    {
        if (Application.loadedLevelName != SceneLoader.LoadingScreenSceneName)
        {
            OnSceneLoaded(); 
        }
    }
}
