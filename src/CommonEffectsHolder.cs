/*
 * Holds the shared effect prefabs and registers each one with EffectsManager in Awake. Every field
 * is used in Awake, so all of them must be assigned. Blood splashes are picked at random from
 * BloodDrops.
 */
using System.Collections.Generic;
using UnityEngine;

public class CommonEffectsHolder : BaseEffectsHolder
{
	//Gameplay
	public List<BloodSplashEffect> BloodDrops = new List<BloodSplashEffect>();
	/// <summary>
	/// Each read picks a new random entry, and the result is null when the list is empty.
	/// </summary>
	public BloodSplashEffect BloodSplash { get { return BloodDrops.Count>0 ? BloodDrops[Random.Range(0, BloodDrops.Count) ]: null; } }
	public StunStartEffect StunStatus;
	public LoopEffect InvulnerableStatus;
	public HealEffect HeroHeal;
	public ReviveEffect HeroRevive;
	public HitCritScreenEffectPlayer HeroCriticalHit;
	public PoisonStatusEffect PoisonStatus;
	public HealEnemyEffect HealEnemy;
	public BurningUnitEffect BurningUnitStatus;
	public BurningUnitExplosionEffect BurningUnitExplosion;
	public ShieldUpStatusEffect ShieldUpStatus;
	public BlockEffectPlayer BlockHit;
	
	//Missions
	public MissionCountdownEffect MissionCountdown;
	public MissionVictoryTextEffect MissionVictory;
	public MissionDefeatTextEffect MissionDefeat;
	
	/// <summary>
	/// Each prefab registers itself through AddToCache. Blood drop variants do not collide, because
	/// their EffectName includes BloodDropsType.
	/// </summary>
	protected override void Awake()
	{
		StunStatus.AddToCache();
		InvulnerableStatus.AddToCache();
		HeroHeal.AddToCache();
		HeroRevive.AddToCache();
		HeroCriticalHit.AddToCache();
		PoisonStatus.AddToCache();
		HealEnemy.AddToCache();
		BurningUnitStatus.AddToCache();
		BurningUnitExplosion.AddToCache();
		MissionCountdown.AddToCache();
		MissionVictory.AddToCache();
		MissionDefeat.AddToCache();
		ShieldUpStatus.AddToCache();
		BlockHit.AddToCache();
		foreach (var bloodDrop in BloodDrops)
		{
			// Every blood drop variant is registered separately, so the random pick above can
			// request any of them.
			bloodDrop.AddToCache();
		}	
	}
}
