/*
 * Shows icons for the distinct enemy types of a mission. LoadEnemies collects enemy ids from the
 * packs of every wave through loadEnemiesForMission, clears each icon container, and puts the i-th
 * enemy's prefab into the i-th container. Containers beyond the enemy count stay empty, and
 * enemies beyond the container count are not shown. The last mission id is cached, so a repeated
 * call with the same id leaves the icons untouched.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MissionEnemiesContainer : MonoBehaviour
{
    public GameObject[] EnemiesIconsContainers;
    private string cachedMissionId;

    public void LoadEnemies(string missionId)
    {
        if (cachedMissionId != missionId)
        {
            cachedMissionId = missionId;
            var enemies = loadEnemiesForMission(missionId);
            for (int i = 0; i < EnemiesIconsContainers.Length; i++ )
            {
                var container = EnemiesIconsContainers[i];
                foreach (Transform trans in container.transform)
                {
                    if (trans && trans.gameObject)
                    {
                        // Old icons are removed before the new one is added; Unity's Destroy takes
                        // effect at the end of the current frame.
                        GameObject.Destroy(trans.gameObject);
                    }
                }
                Debug.LogError("Fix me plz!!! Sprites 'Maps/EnemiesIcons/*' was removed!!!"); 
                GameObject prefab = i < enemies.Count ? (GameObject)Resources.Load(String.Format("Maps/EnemiesIcons/{0}", enemies[i])) : null;
                if (prefab != null)
                {
                    var enemyIcon = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
                    // The icon is parented first and then takes the container's scale and sits at
                    // its local origin.
                    enemyIcon.transform.parent = container.transform;
                    enemyIcon.transform.localScale = container.transform.localScale;
                    enemyIcon.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// Returns enemy ids in order of first appearance across waves and packs, without duplicates.
    /// Packs missing from the dictionary are skipped, and a null pack dictionary or wave list gives
    /// an empty list.
    /// </summary>
    List<string> loadEnemiesForMission(string missionId)
    {
        var enemies = new List<string>();
        var packsDict = MissionsDB.LoadPacksForMisssion(missionId);
        var wavesList = MissionsDB.LoadWavesForMission(missionId, 0, 0, packsDict);
        if (packsDict != null && wavesList != null)
        {
            foreach (var wave in wavesList)
            {
                foreach (var pack in wave.PacksIds)
                {
                    if (packsDict.ContainsKey(pack))
                    {
                        var members = packsDict[pack];
                        foreach(var member in members)
                        {
                            if (!enemies.Contains(member.EnemyId))
                            {
                                enemies.Add(member.EnemyId);
                            }
                        }
                    }
                }
            }
        }
        return enemies;
    }
}
