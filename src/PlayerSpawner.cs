/*
 * Loads the active hero's loader prefab from Resources, instantiates its unit at the spawner's
 * position and initialises it with the given stats. Returns null when the loader or its unit
 * prefab is missing.
 */
using UnityEngine;


public class PlayerSpawner : MonoBehaviour {

	public BaseHeroController SpawnPlayer(HeroStats hero)
	{
		// The prefab is chosen by PlayerInfo.ActiveHero's unit name, not by the hero argument.
		string heroPrefabPath = "Units/Heroes/" + PlayerInfo.ActiveHero.UnitName + "/Loader";

		var resource = Resources.Load<GameObject>(heroPrefabPath);
		if(!resource){
			Debug.LogError("Load player load from resources error (loader resource name: '" + heroPrefabPath + "')!");
			return null;
		}
		var unitLoader = (resource? resource.GetComponent<UnitLoader>():null);
		if (!unitLoader || !unitLoader.UnitPrefab) {
			Debug.LogError("Bad player loader for player name: '" + heroPrefabPath + "')!");
			return null;
		}

		// Set on the prefab before instantiating, so the new instance gets the room layer mask.
		unitLoader.UnitPrefab.GetComponent<UnityEngine.NavMeshAgent>().areaMask = GameLoader.Game.RoomLayer;
		var unitInstance = Instantiate(unitLoader.UnitPrefab, transform.position, Quaternion.identity) as GameObject;
		var hero_controller = unitInstance ? unitInstance.GetComponent<BaseHeroController>() : null;
		if (hero_controller) {
			hero_controller.Initialize(hero);
		}
	    var renderer = hero_controller.GetComponentInChildren<SkeletonRenderer>();
        renderer.Reset();

		return unitInstance ? unitInstance.GetComponent<BaseHeroController>() : null;
	}  
}
