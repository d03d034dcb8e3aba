/*
 * Follows one healing sludge. The constructor records the spawn point and the boss and preloads
 * the sludge enemy prefab. Start plays a spawn effect and spawns a sludge enemy that walks toward
 * the boss. IsDead becomes true when the sludge is killed or reaches the boss, and in the second
 * case it is removed and heals the boss.
 */
using Common.Operations;
using UnityEngine;

public class HealSludgeControl
{
	public const string SludgeEnemyId = "AzmadeaSludge";

	private readonly Vector3 position;
	private readonly AzmadeaController azmadea;
	private AzmadeaSludgeController sludgeController;
	private GRAudioClip sludgeSpawnAudioClip;

	public HealSludgeControl(Vector3 spawnPosition, AzmadeaController azmadea, GRAudioClip sludgeSpawnAudioClip)
	{
		position = spawnPosition;
		this.azmadea = azmadea;
		this.sludgeSpawnAudioClip = sludgeSpawnAudioClip;
		GameLoader.Instance.LoadEnemyPrefab(SludgeEnemyId);

		IsDead = false;
	}

	public bool IsDead { get; private set; }

	public void Start()
	{
        EffectsManager.PlayEffect(azmadea.azmadeaEffects.HealSludge, position, new OneShotEffect.EffectParams(true));
        SpawnHealSludge();
    }

	void SpawnHealSludge()
	{
		if(AudioManager.Instance != null && sludgeSpawnAudioClip != null)
		{
			AudioManager.Instance.PlayEffect(sludgeSpawnAudioClip);
		}

		// The sludge always spawns at level 1 with no delay, whatever the boss's level.
		var packMember = new MissionsDB.PackMember
		{
			EnemyId = SludgeEnemyId,
			Level = 1,
			SkinName = "skin1",
			SpawnDelaySeconds = 0f
		};

		sludgeController =
			(AzmadeaSludgeController)GameLoader.Game.EnemySpawner.SpawnEnemy(packMember, null, position);
		// The destination is the boss's position at spawn time, copied as a Vector3.
		sludgeController.WalkToPoisiton(azmadea.Position);

		sludgeController.OnTargetReachedHandler += SludgeTargetReached;
		sludgeController.OnUnitDieHandler += SludgeDied;

		sludgeController.ExcludedFromRewards = true;
	}

	void SludgeDied(BaseEnemyController sludge)
	{
		IsDead = true;
	}

	void SludgeTargetReached()
	{
		// The sludge is removed before the heal, so it is not left in play after delivering it.
		sludgeController.DieImmediatly();
		azmadea.HealingFromSludge();

		IsDead = true;
	}
}
