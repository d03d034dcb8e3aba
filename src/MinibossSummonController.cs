using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets an enemy with a miniboss id summon packs of the current mission while it fights. Each pack
/// of the miniboss info comes once: a Health pack when the owner's health fraction falls to its
/// value, a Time pack that many seconds after spawning started. The owner is told after each
/// summon.
/// </summary>
public class MinibossSummonController : MonoBehaviour
{
    private MissionsDB.MinibossInfo minibossInfo;
    private BaseEnemyController owner;
    private float spawningTime;
    private readonly List<MissionsDB.MinibossInfo.SummonPackInfo> packsToSpawn = new List<MissionsDB.MinibossInfo.SummonPackInfo>();
    private readonly List<BaseEnemyController> summonedUnits = new List<BaseEnemyController>();

    /// <summary>
    /// Reads the miniboss info and loads the prefabs of every unit it may summon.
    /// </summary>
    public void Preload(string minibossId)
    {
        minibossInfo = MissionsDB.Instance.GetMinibossInfo(minibossId);
        if (minibossInfo == null)
        {
            Debug.LogError("Unknown miniboss id '" + minibossId + "'!");
            return;
        }

        foreach (var pack in minibossInfo.PacksToSpawn)
        {
            var members = GetPackMembers(pack.SpawnPackName);
            if (members == null)
                continue;
            foreach (var member in members)
            {
                GameLoader.Instance.LoadEnemyPrefab(member.EnemyId);
            }
        }
    }

    /// <summary>
    /// Called once the owner has walked in from its spawn.
    /// </summary>
    public void StartSpawning(BaseEnemyController summoner)
    {
        owner = summoner;
        spawningTime = 0f;
        packsToSpawn.Clear();
        if (minibossInfo != null)
        {
            packsToSpawn.AddRange(minibossInfo.PacksToSpawn);
        }
    }

    /// <summary>
    /// True while any summoned unit is alive.
    /// </summary>
    public bool HasSummonedUnits()
    {
        summonedUnits.RemoveAll(unit => !unit || unit.IsDead());
        return summonedUnits.Count > 0;
    }

    protected void Update()
    {
        if (!owner || owner.IsDead() || packsToSpawn.Count == 0 || !GameLoader.Game || GameLoader.Game.IsPaused())
            return;

        spawningTime += Time.deltaTime;
        var healthFactor = owner.Health / owner.MaxHealth;
        foreach (var pack in new List<MissionsDB.MinibossInfo.SummonPackInfo>(packsToSpawn))
        {
            var ready = pack.ConditionType == MissionsDB.MinibossInfo.SpawnConditionType.Health
                ? healthFactor <= pack.ConditionValue
                : spawningTime >= pack.ConditionValue;
            if (ready)
            {
                packsToSpawn.Remove(pack);
                SpawnPack(pack);
            }
        }
    }

    private void SpawnPack(MissionsDB.MinibossInfo.SummonPackInfo pack)
    {
        var members = GetPackMembers(pack.SpawnPackName);
        if (members == null)
            return;

        var spawner = GameLoader.Game.EnemySpawner;
        foreach (var member in members)
        {
            // A member comes at one of its spawners when one is free, otherwise at the summoner.
            bool isSpawnerExists;
            var spawnerInfo = member.SpawnersIds != null ? spawner.GetSuitableSpawner(member, out isSpawnerExists) : null;
            var unit = spawner.SpawnEnemy(member, spawnerInfo, spawnerInfo != null ? Vector3.zero : owner.Position);
            if (unit)
            {
                summonedUnits.Add(unit);
            }
        }
        owner.OnMinibossSummonSpawned();
    }

    private List<MissionsDB.PackMember> GetPackMembers(string packName)
    {
        var packs = MissionsDB.LoadPacksForMisssion(GameLoader.CurrentMissionInfo.MissionId);
        List<MissionsDB.PackMember> members;
        if (packs == null || packName == null || !packs.TryGetValue(packName, out members))
        {
            Debug.LogError("Unknown summon pack '" + packName + "'!");
            return null;
        }
        // A copy, since the cached pack lists are shared.
        return new List<MissionsDB.PackMember>(members);
    }
}
