/*
 * Loads and shows the campaign map for one tier, a map prefab plus a missions prefab, and
 * remembers which tier and mission to focus across scene reloads through static fields. Awake
 * registers the single instance and resolves which tier to load and which mission to focus from
 * the hero's campaign progress. Start runs the first load and then shows the tier map and marks
 * scene loading done. SetCurrentTier switches tiers later. LoadTierMap destroys the old tier,
 * loads both prefabs asynchronously through GameObjectLoader, reports the outcome through
 * OnTierLoaded and re-enables the map camera on success.
 */
using UnityEngine;
using System.Collections;
using System;

public class MainMenuMapLoader : MainMenuPanelBase
{
    /// <summary>
    /// Set in Awake; a second instance destroys itself instead of replacing it.
    /// </summary>
    public static MainMenuMapLoader Instance { get; private set; }
    private const string TierMapPrefabNameMask = "MapTier{0}";
    /// <summary>
    /// Static, so the choice outlives this object across scene loads; -1 means no tier chosen yet.
    /// </summary>
    public static int CurrentTierToLoad = -1;
    public static string CurrentMissionToFocus;
    private GameObject CurrentTierMissions;

    public static void ResetLastPlayerTier()
    {
        CurrentTierToLoad = -1;
        CurrentMissionToFocus = null;
    }
    public MapCameraController MapCamera;

    protected void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError("Dublicated MainMenuMapLoader object!");
            Destroy(gameObject);
            return;
        }

        Instance = this;

        if (AudioManager.Instance)
        {
            // Points the audio manager at this scene's UI sound list.
            AudioManager.Instance.UISoundList = gameObject.GetComponent<UISoundList>();
        }

        // -1 forces the first LoadTierMap call to load, since no tier index can equal it.
        CurrentTierIndex = -1;
        if (PlayerInfo.Instance != null)
        {
            // With no requested tier, or one beyond the last unlocked tier, focus moves to the
            // hero's last campaign mission and its tier.
            if (CurrentTierToLoad == -1 || (CurrentTierToLoad != -1 && PlayerInfo.ActiveHero.CampaignInfo.GetLastUnlockedTier() < CurrentTierToLoad))
            {
				CurrentMissionToFocus = PlayerInfo.ActiveHero.CampaignInfo.GetLastCampaignMission(-1);
				CurrentTierToLoad = MissionsDB.Instance.GetMissionInfo(CurrentMissionToFocus).Tier;
            }
            else if (!PlayerInfo.ActiveHero.CampaignInfo.IsMissionAvailableOnTier(CurrentMissionToFocus, CurrentTierToLoad))
            {
                CurrentMissionToFocus = PlayerInfo.ActiveHero.CampaignInfo.GetLastCampaignMission(CurrentTierToLoad);
            }

            if (CurrentTierToLoad == -1 || string.IsNullOrEmpty(CurrentMissionToFocus))
            {
                // Only logged; loading then continues with these values.
                Debug.LogError("WTF: failed to setup tier&mission to load&focus! (CurrentTierToLoad=" + CurrentTierToLoad + ", CurrentMissionToFocus='" + CurrentMissionToFocus + "')");

            }
        }
    }

    /// <summary>
    /// Reads TierMap from the missions object; it calls GetComponent on CurrentTierMissions, which
    /// LoadTierMap tests before reading this.
    /// </summary>
    public TierMap CurrentTier { get { return CurrentTierMissions.GetComponent<TierMap>(); } }

    public int CurrentTierIndex { get; private set; }

    public GameObject CurrentTierMap { get; private set; }

    protected IEnumerator Start()
    {

        // The loader is stepped inside this coroutine so the map is shown and the loading flag set
        // only after LoadTierMap ends, whether it succeeded or failed.
        IEnumerator loader = LoadTierMap(CurrentTierToLoad);
        while (loader.MoveNext()) yield return loader.Current;

        NavigationPanel.Instance.ShowTierMap();
        SceneLoader.IsSceneLoaderDone = true;
    }

    /// <summary>
    /// Wraps an async Resources load as an enumerator and keeps the loaded object in gameObject
    /// once the enumeration ends.
    /// </summary>
    private class GameObjectLoader
    {
        public GameObject gameObject;
        public IEnumerator enumer;

        public GameObjectLoader()
        {
        }

        public GameObjectLoader(string resourceName)
        {
            Load(resourceName);
        }

        public void Load(string resourceName)
        {
            enumer = LoadGameObject(resourceName);
        }

        public bool MoveNext()
        {
            return enumer.MoveNext();
        }

        public object Current
        {
            get { return enumer.Current; }
        }


        private IEnumerator LoadGameObject(string resourceName)
        {
            ResourceRequest mapRequest = Resources.LoadAsync(resourceName);
            while (!mapRequest.isDone)
            {
                // Yields the request on each step until it reports done.
                yield return mapRequest;
            }

            // Stays null when nothing loaded at the path or the asset is not a GameObject.
            gameObject = mapRequest.asset as GameObject;
        }
    };

    public void SetCurrentTier(int tier, string missionId)
    {
        // An empty missionId falls back to the last campaign mission on that tier.
        if (string.IsNullOrEmpty(missionId))
        {
            missionId = PlayerInfo.ActiveHero.CampaignInfo.GetLastCampaignMission(tier);
        }

        CurrentTierToLoad = tier; 
        CurrentMissionToFocus = missionId;

        // Activated first because Unity cannot start a coroutine on an inactive object.
        gameObject.SetActive(true);

        StartCoroutine(LoadTierMap(tier));
    }

    /// <summary>
    /// Called with false on any load failure and true after both prefabs are in place.
    /// </summary>
    public Action<bool> OnTierLoaded;

    private void FireOnTierLoaded(bool success)
    {
        if (OnTierLoaded != null)
        {
            OnTierLoaded(success);
        }
    }

    private IEnumerator LoadTierMap(int tier)
    {
        // Requesting the tier already shown does nothing and fires no OnTierLoaded callback.
        if (tier != CurrentTierIndex)
        {
            // The camera is disabled while the old map is torn down and re-enabled only after a
            // successful load.
            MapCamera.enabled = false;

            // Stays -1 if loading fails, so asking for the same tier again retries.
            CurrentTierIndex = -1;
            if (CurrentTierMap)
            {
                Destroy(CurrentTierMap);
            }
            if (CurrentTierMissions)
            {
                Destroy(CurrentTierMissions);
            }

            // Tier numbers start at 0 but prefab names at 1: tier 0 loads "MapTier1".
            string tierMapName = string.Format(TierMapPrefabNameMask, tier + 1);

            // The map prefab path carries the resolution suffix, for tier 0
            // "Prefabs/TierMaps/MapTier1/MapTier1" plus Utility.ResolutionSuffix.
            string scenePrefabPath = "Prefabs/TierMaps/" + tierMapName + "/" + tierMapName + Utility.ResolutionSuffix;
            GameObjectLoader sceneLoader = new GameObjectLoader(scenePrefabPath);
            while (sceneLoader.MoveNext()) yield return sceneLoader.Current;

            GameObject scenePrefab = sceneLoader.gameObject;
            if (scenePrefab == null)
            {
                Debug.LogError("Failed to load MapTier asset '" + scenePrefabPath + "'");
                FireOnTierLoaded(false);
                yield break;
            }

            CurrentTierMap = Instantiate(scenePrefab) as GameObject;
            if (!CurrentTierMap)
            {
                Debug.LogError("Failed to instatiate MapTier prefab '" + scenePrefabPath + "'");
                FireOnTierLoaded(false);
                yield break;
            }

            // The missions prefab has no resolution suffix.
            string missionsPrefabPath = "Prefabs/TierMaps/" + tierMapName + "/" + tierMapName + "_Missions";
            GameObjectLoader missionsLoader = new GameObjectLoader(missionsPrefabPath);
            while (missionsLoader.MoveNext()) yield return missionsLoader.Current;

            GameObject missionsPrefab = missionsLoader.gameObject;
            if (missionsPrefab == null)
            {
                Debug.LogError("Failed to load tier missions asset'" + missionsPrefabPath + "'");
                FireOnTierLoaded(false);
                yield break;
            }

            CurrentTierMissions = Instantiate(missionsPrefab) as GameObject;
            if (!CurrentTierMissions || !CurrentTier)
            {
                Debug.LogError("Failed to instatiate tier missions prefab '" + missionsPrefabPath + "'");
                FireOnTierLoaded(false);
                yield break;
            }

            // The index is recorded only after both prefabs instantiated and the TierMap component
            // was found.
            CurrentTierIndex = tier;
            // Frees assets of the destroyed previous tier.
            Resources.UnloadUnusedAssets();
            FireOnTierLoaded(true);
            // The camera takes its bounds from the new tier's collider before it is re-enabled.
            MapCamera.CameraCollider = CurrentTier.CameraCollider;
            MapCamera.enabled = true;
        }
    }
}
