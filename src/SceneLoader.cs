/*
 * Loads scenes in two steps through an intermediate loading scene. LoadScene records the target
 * and an optional loading-screen prefab, then opens the loading scene. There, Awake instantiates
 * the chosen screen under a persistent UI root, and Start loads the target asynchronously. Loading
 * screens raise ReadyToPlay through onReadyToPlay when they finish.
 */
using UnityEngine;
using System.Collections;

public class SceneLoader : MonoBehaviour
{	
	public const string LoginScreenSceneName = "LoginScreen";
	
	public const string LoadingScreenSceneName = "LoadingScreen";
	
	public const string CharacterSelectSceneName = "CharacterSelect";
	
	public const string MainMenuSceneName = "MainMenu";
	
	private static string sceneToLoad = LoginScreenSceneName;
	
	private static string loaderToShow = null;
    
    public UIRoot UIRoot;

    public static bool IsSceneLoaderDone = false;

    public static event System.EventHandler ReadyToPlay;

    public static string SceneToLoad
    {
        get { return sceneToLoad; }
    }

    public static void LoadScene(string sceneName, string loadingScreenPrefab = null)
    {
        IsSceneLoaderDone = false;

        sceneToLoad = sceneName; 
        loaderToShow = loadingScreenPrefab;

        Application.LoadLevel(LoadingScreenSceneName);
    }

    void Awake()
    {		
		// The UI root survives the level change, so the loading screen stays visible while the
		// target scene loads.
		DontDestroyOnLoad(this.UIRoot);

        string prefabName = string.IsNullOrEmpty(loaderToShow) ? BaseLoadingScreen.DefaultPrefabName : loaderToShow;
        // Cleared once used, so a later load without a prefab falls back to the default screen.
        loaderToShow = null;
		
		GameObject uiPrefab = Resources.Load(prefabName) as GameObject;
		GameObject uiObject = GameObject.Instantiate(uiPrefab) as GameObject;
		Vector3 scale = uiObject.transform.localScale;
		uiObject.transform.parent = UIRoot.transform;
		uiObject.transform.localScale = scale;
		uiObject.transform.localPosition = Vector3.zero;
		uiObject.transform.localRotation = Quaternion.identity;
    }

    void Start()
    { 
        StartCoroutine("loadScene");
    }

    private IEnumerator loadScene()
    {		
        // Waits for the end of the frame before unloading assets and starting the load, so the
        // loading screen gets drawn first.
        yield return new WaitForEndOfFrame();
		
        Resources.UnloadUnusedAssets();

        yield return Application.LoadLevelAsync(sceneToLoad);
    }

    public static void onReadyToPlay()
    {
        if (ReadyToPlay != null)
        {
            ReadyToPlay(null, System.EventArgs.Empty);
        }
    }

}
