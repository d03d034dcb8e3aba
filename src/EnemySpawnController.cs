/*
 * Runs the enemy waves of one room. InitializeWaves loads the room's packs from the mission data,
 * and StartNextWave moves one pack into a queue of spawning packs. Update then starts later waves
 * when enough enemies have been killed or a timer runs out, and spawns each queued member once its
 * delay has passed and a spawner is free. In manual mode, AllowStartWaves must grant a wave count
 * before Update will start any more waves.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class EnemySpawnController : MonoBehaviour
{
	public class PackInfo
	{
		/// <summary>
		/// Seconds before the following wave is forced regardless of kills; zero or less means no
		/// time limit.
		/// </summary>
		public float MaxTime;

		/// <summary>
		/// How many of this pack's enemies may still be alive when the following wave becomes due
		/// by kills.
		/// </summary>
		public int MinEnemies;

		public List<MissionsDB.PackMember> Members;

		public int Room;
	}

	private class SpawningPack
	{
		public List<MissionsDB.PackMember> Members;

		/// <summary>
		/// Seconds since the pack was queued, compared with each member's SpawnDelaySeconds.
		/// </summary>
		public float TimeSinceStart;
	}

	private const float MinTimeBeforeSpanwSamePoint = 1f;

	public bool ManualStartWaves { get; set; }

	public int TotalEnemiesCount { get; private set; }

	public int WavesCounts => packsToSpawn.Count;

	private bool spawnAllowed;

	/// <summary>
	/// Waves granted in manual mode; StartNextWave decrements it in every mode.
	/// </summary>
	private int needWaveCount;

	private int RoomIndex;

	private readonly List<SpawningPack> spawningPacks = new List<SpawningPack>();

	public List<SpawnerInfo> spawners;

	private List<PackInfo> packsToSpawn;

	/// <summary>
	/// Index of the next pack to start; -1 once every pack has been started, which stops wave
	/// checks in Update.
	/// </summary>
	private int nextWaveIndex;

	/// <summary>
	/// Cumulative kill count at which the next wave starts; see StartNextWave.
	/// </summary>
	private int nextWaveMinMobs;

	private int currentWaveMinMobs;

	/// <summary>
	/// Countdown in seconds to a forced wave; a negative value disables it.
	/// </summary>
	private float nextWaveMaxDelay = -1f;

	public void InitializeWaves(int roomIndex)
	{
		RoomIndex = roomIndex;
		packsToSpawn = GameLoader.CurrentMissionData.EnemiesPacks.Where((PackInfo x) => x.Room == roomIndex).ToList();
		TotalEnemiesCount = 0;
		foreach (PackInfo pack in packsToSpawn)
		{
			TotalEnemiesCount += pack.Members.Count;
		}
	}

	public void RestartWaves()
	{
		RestartWaves(manualStartWaves: false);
	}

	public void RestartWaves(bool manualStartWaves)
	{
		needWaveCount = 0;
		// The list is rebuilt from this room's packs in the mission data.
		InitializeWaves(RoomIndex);
		spawningPacks.Clear();
		nextWaveIndex = 0;
		nextWaveMinMobs = 0;
		currentWaveMinMobs = 0;
		ManualStartWaves = manualStartWaves;
		spawnAllowed = true;
		if (!ManualStartWaves)
		{
			StartNextWave();
		}
	}

	public void StopSpawn()
	{
		spawnAllowed = false;
	}

	public void ResumeSpawn()
	{
		spawnAllowed = true;
	}

	public bool IsAllEnemiesSpawned()
	{
		// True once no pack is left to start and every queued member has spawned.
		if ((nextWaveIndex < 0 || nextWaveIndex >= packsToSpawn.Count) && spawningPacks.Count == 0)
		{
			return true;
		}
		return false;
	}

	public void AllowStartWaves(int needWaveCount)
	{
		this.needWaveCount = needWaveCount;
	}

	public void StartNextWave()
	{
		if (nextWaveIndex >= packsToSpawn.Count)
		{
			nextWaveIndex = -1;
			return;
		}
		// Uses one granted wave; Update only checks the grant in manual mode.
		needWaveCount--;
		PackInfo packInfo = packsToSpawn[nextWaveIndex++];
		nextWaveMaxDelay = ((packInfo.MaxTime > 0f) ? packInfo.MaxTime : (-1f));
		// The threshold equals all members queued so far minus this pack's MinEnemies. Example: a
		// pack of 5 with MinEnemies 2 gives 0+0+5-2 = 3; a second pack of 4 with MinEnemies 1
		// gives 2+3+4-1 = 8 = 9-1.
		nextWaveMinMobs = currentWaveMinMobs + nextWaveMinMobs + packInfo.Members.Count - packInfo.MinEnemies;
		currentWaveMinMobs = packInfo.MinEnemies;
		spawningPacks.Add(new SpawningPack
		{
			Members = new List<MissionsDB.PackMember>(packInfo.Members),
			TimeSinceStart = 0f
		});
	}

	public SpawnerInfo GetSuitableSpawner(MissionsDB.PackMember member, out bool isSpawnerExists)
	{
		isSpawnerExists = false;
		// A spawner is free if it last spawned more than one second ago. isSpawnerExists reports
		// whether any listed id matched, even if every match is busy.
		List<SpawnerInfo> freeSpawners = new List<SpawnerInfo>(member.SpawnersIds.Length);
		foreach (string spawnerId in member.SpawnersIds)
		{
			foreach (SpawnerInfo spawner in spawners)
			{
				if (spawner.Name != spawnerId)
				{
					continue;
				}
				isSpawnerExists = true;
				if (!(spawner.LastSpawnedTime + 1f >= Time.timeSinceLevelLoad))
				{
					freeSpawners.Add(spawner);
				}
			}
		}
		if (freeSpawners.Count == 0)
		{
			return null;
		}
		// A spawner found under several ids is listed once per match, so it is more likely to be
		// picked.
		SpawnerInfo spawnerInfo = ((freeSpawners.Count > 1) ? freeSpawners[UnityEngine.Random.Range(0, freeSpawners.Count)] : freeSpawners[0]);
		// Marking the spawner here makes it busy for one second for later members.
		spawnerInfo.LastSpawnedTime = Time.timeSinceLevelLoad;
		return spawnerInfo;
	}

	private bool TrySpawnEnemy(MissionsDB.PackMember member)
	{
		bool isSpawnerExists = false;
		SpawnerInfo suitableSpawner = GetSuitableSpawner(member, out isSpawnerExists);
		// A member with no matching spawner can never spawn. It is reported as a death so kill
		// counts still reach wave thresholds, and true drops it from the pack.
		if (!isSpawnerExists)
		{
			Debug.LogError("Unknown spawners for enemyId '" + member.EnemyId + "' in spawning info!");
			GameLoader.Game.onEnemyDied(null);
			return true;
		}
		if (suitableSpawner != null)
		{
			BaseEnemyController baseEnemyController = SpawnEnemy(member, suitableSpawner, Vector3.zero);
			return baseEnemyController != null;
		}
		// All spawners busy: false keeps the member queued for the next frame.
		return false;
	}

	public BaseEnemyController SpawnEnemy(MissionsDB.PackMember enemySetting, SpawnerInfo spawner, Vector3 spawnPositionOffset)
	{
		GameObject enemyPrefab = GameLoader.Instance.GetEnemyPrefab(enemySetting.EnemyId);
		if (enemyPrefab == null)
		{
			Debug.LogError("Unknown enemyId '" + enemySetting.EnemyId);
			return null;
		}
		// This sets the prefab asset's mask, so the new instance starts able to use every area.
		enemyPrefab.GetComponent<NavMeshAgent>().areaMask = -1;
		if (spawner != null)
		{
			// With a null spawner the offset is used as the world position.
			spawnPositionOffset += spawner.Position.position;
		}
		GameObject enemyObject = UnityEngine.Object.Instantiate(enemyPrefab, spawnPositionOffset, Quaternion.identity) as GameObject;
		if (enemyObject == null)
		{
			Debug.LogError(string.Format("Instantiate failed enemyId: {0}", enemySetting.EnemyId));
			return null;
		}
		BaseEnemyController enemy = enemyObject.GetComponent<BaseEnemyController>();
		InitializeSpawnedEnemy(enemy, enemySetting, spawner);
		GameLoader.Game.onEnemySpawned(enemy);
		return enemy;
	}

	private void InitializeSpawnedEnemy(BaseEnemyController enemy, MissionsDB.PackMember enemySetting, SpawnerInfo spawner)
	{
		enemy.InitializeEnemy(enemySetting.Level, enemySetting.MinibossId);
		enemy.BodyAnimator.Skeleton.ResetWithSkin(enemySetting.SkinName);
		if (enemySetting.SkinName != null)
		{
			enemy.SetSkin(enemySetting.SkinName);
		}
		if (spawner != null && !string.IsNullOrEmpty(spawner.SpawnAnimationName))
		{
			enemy.BodyAnimator.SetSpawnAnimation(spawner.SpawnAnimationName, spawner.SpawnAnimationSortingLayer, spawner.SpawnAnimationOrderInLayer);
			// Faces +x for Right and -x for any other direction.
			enemy.UpdateTargetDirection(new Vector3((spawner.SpawnAminationDirection == CharacterDirection.Right) ? 1 : (-1), 0f, 0f));
		}
		if (spawner != null && spawner.Target != null)
		{
			enemy.ZombieWalk(spawner.Target.position);
		}
		else
		{
			// With no walk target the enemy is limited to the room's navigation area.
			enemy.GetComponent<NavMeshAgent>().areaMask = GameLoader.Game.RoomLayer;
		}
	}

	protected void Update()
	{
		if (!spawnAllowed || !GameLoader.Game || !GameLoader.Game.IsGameInProgress)
		{
			return;
		}
		if (nextWaveIndex >= 0)
		{
			bool isNextWaveDue = GameLoader.Game.KilledEnemiesCount >= nextWaveMinMobs;
			if (nextWaveMaxDelay >= 0f)
			{
				nextWaveMaxDelay -= Time.deltaTime;
				if (nextWaveMaxDelay <= 0f)
				{
					isNextWaveDue = true;
				}
			}
			// In automatic mode a due wave always starts; in manual mode a wave must also have
			// been granted.
			if ((!ManualStartWaves || needWaveCount > 0) && isNextWaveDue)
			{
				StartNextWave();
			}
		}
		foreach (SpawningPack spawningPack in spawningPacks)
		{
			spawningPack.TimeSinceStart += Time.deltaTime;
			// A member is removed once its delay has passed and TrySpawnEnemy returns true;
			// otherwise it is tried again next frame.
			spawningPack.Members.RemoveAll((MissionsDB.PackMember member) => spawningPack.TimeSinceStart >= member.SpawnDelaySeconds && TrySpawnEnemy(member));
		}
		// Packs with no members left are dropped, which lets IsAllEnemiesSpawned become true.
		spawningPacks.RemoveAll((SpawningPack pack) => pack.Members.Count == 0);
	}
}
