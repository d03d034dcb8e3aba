/*
 * Drives the boss's AI across two phases, using timers and animator events. In the first phase,
 * StartSpecialIfNeed picks between switching phase, a jump that hides the boss, aims a mark and
 * lands on it with an explosion, and a heal in which it fires sludges that walk back to restore
 * health. In the second phase, it keeps a fixed distance from the target and fires poison volleys.
 * Each special sets a flag that blocks the other specials and freezes the cooldowns. Update
 * advances the active state's timers, and events the animator raises move it to its next step.
 */
using System.Linq;
using System.Collections.Generic;
using UnityBone;
using UnityEngine;
using Common.Operations;

public class AzmadeaController : BaseBossController
{
	/// <summary>
	/// The first phase is detected as a null CurrentPhase, so every comparison with this constant
	/// means the animator has not been switched to the second phase.
	/// </summary>
	private const string FirstPhaseName = null;
	private const string SecondPhaseName = "2";

	/// <summary>
	/// Distance along x from the target that the second phase tries to keep.
	/// </summary>
	private const float RunawaySafatyDistance = 7f;

	public AzmadeaBounds Bounds;
	public ObjectWithIndicatorOnHUD HudIndicator;

	private float jumpCooldown;
	private bool isJump;
	private float jumpHoldTimer;
	private float aimingDoneTimer;
	private float landingTimeOut;
	private IUserOperationControl aimingControl;
	private EffectPlayerBase aimingEffect;
	private Vector3 aimingEffectEndPosition;
	/// <summary>
	/// Counts down to the laugh sound. It is paused during a jump or heal, and after each laugh it
	/// restarts at a random value between loughtTime-3 and loughtTime+3, that is 7 to 13 seconds.
	/// </summary>
	private float loughtTimer;
	private float loughtTime = 10f;

	private float healCooldown;
	private bool isHeal;
	private float sludgeDelayShootTimer;
	private int healSludgeCounter;

	private bool isPhase2Transition;

	private readonly List<CharacterStatusStatsModifier> healModifiers = new List<CharacterStatusStatsModifier>();
	private readonly List<HealSludgeControl> spawnedHealSludge = new List<HealSludgeControl>();

	private Vector3 runawayDirection;

	private bool isPoisonVolley;
	private float poisonVolleyCooldown;
	private float pumpingTimer;
	private IUserOperationControl volleyControll;
	private string pumpingStandSoundId;
	private readonly List<IUserOperationControl> deathSmokeEffectControl = new List<IUserOperationControl>();

	public AzmadeaSoundList AzmadeaSound { get { return (AzmadeaSoundList)Sounds; } }
	public AzmadeaStats AzmadeaStats { get { return (AzmadeaStats)Stats; } }
	public AzmadeaSkeletonAnimation Animator { get { return (AzmadeaSkeletonAnimation)BodyAnimator; } }
	public AzmadeaEffects azmadeaEffects { get { return UnitEffects as AzmadeaEffects; } }

	public override Vector3 GetStunEffectPosition()
	{
		return new Vector3(0f, 1000f, 0f);//hide sun
	}

	protected override bool CheckBoneForAttachArrow(Bone bone)
	{
		return false; //no need
	}

	protected override UnitStats CreateUnitStats(int level)
	{
		return new AzmadeaStats(level);
	}

	/// <summary>
	/// Jump and heal count as attacking on top of whatever the base reports.
	/// </summary>
	protected override bool IsInAttakingState()
	{
		return isJump || isHeal || base.IsInAttakingState();
	}

	/// <summary>
	/// Base attacks are allowed only in the first phase.
	/// </summary>
	protected override bool CanAttackTarget(bool checkDirection, bool ignoreAttackTime)
	{
		return BodyAnimator.CurrentPhase == FirstPhaseName && base.CanAttackTarget(checkDirection, ignoreAttackTime);
	}

	/// <summary>
	/// In the second phase, the boss aims for a point RunawaySafatyDistance from the target on its
	/// own side. For example, with the target at x=0 and the boss at x=-2, the signs differ, so
	/// runawayDirection flips to -x and the desired point is x=-7. If the nav mesh has no point
	/// within navigator.radius, the direction flips and the point on the other side is returned
	/// without sampling.
	/// </summary>
	protected override Vector3 GetDesiredPosition()
	{
		if (BodyAnimator.CurrentPhase == FirstPhaseName)
		{
			return base.GetDesiredPosition();
		}

		var target2azmadea = Position - Target.Position;
		if (Mathf.Sign(target2azmadea.x) != Mathf.Sign(runawayDirection.x))
			runawayDirection *= -1;
		var desiredPosition = Target.Position + (runawayDirection * RunawaySafatyDistance);

		NavMeshHit navMeshHit;
		if (NavMesh.SamplePosition(desiredPosition, out navMeshHit, navigator.radius, navigator.areaMask))
		{
			return navMeshHit.position;
		}
		runawayDirection *= -1;
		return Target.Position + (runawayDirection * RunawaySafatyDistance);
	}

	protected override void MakeAttack(bool isCritical)
	{
		// CanAttackTarget also applies the first-phase check, so second-phase hits deal no direct
		// damage here.
		if (Target != null && !Target.IsDead() && CanAttackTarget(true))
		{
			var damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));

			Target.ReceiveDamage(DamageType.Physical, damage, isCritical, this, DamageAttackType.BaseAttack);
		}
		base.MakeAttack(isCritical);
	}

	protected override void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType)
	{
		base.onDamageReceived(damage, sender, attackType);

		// Once dead, the animator is forced into the second phase whether or not the transition
		// ever ran.
		if (IsDead())
			BodyAnimator.CurrentPhase = SecondPhaseName;
	}

	public override void onDie()
	{
		// A volley that is still running is ended, so it does not go on after death.
		if (volleyControll != null)
			volleyControll.Skip();

		// Each of the three smoke controls added below is kept until DeathFinished skips them.
		deathSmokeEffectControl.Clear();
		InstanceDeathSmokeEffect(BoneTranslator.AzmadeaSmokeHole1);
		InstanceDeathSmokeEffect(BoneTranslator.AzmadeaSmokeHole2);
		InstanceDeathSmokeEffect(BoneTranslator.AzmadeaSmokeHole3);

		base.onDie();
	}

	private void InstanceDeathSmokeEffect(string boneName)
	{
		// If a bone is missing, an error is logged and only that smoke effect is skipped. The
		// other bones still get theirs.
		var smokeBone = BoneManager[boneName];
		if(smokeBone == null)
		{
			Error("InstanceDeathSmokeEffect bone not found");
			return;
		}

		smokeBone.Activate(true);
		// The control handed to the effect is stored, so DeathFinished can stop the smoke later.
		var control = OperationsManager.GetNew();
		EffectsManager.PlayEffect(azmadeaEffects.DeathSmoke, Position, new AzmadeaDeathSmokeEffect.AzmadeaDeathSmokeEffectparametrs(smokeBone.transform, control));

		deathSmokeEffectControl.Add(control);
	}

	#region cycle
	protected override void Start()
	{
		base.Start();

		// These animator events drive the steps of the jump, heal, phase switch, volley and death
		// sequences. Without them, the flags set by the Start methods are never cleared.
		Animator.Jump += JumpStart;
		Animator.JumpEnded += JumpEnded;
		Animator.LandingBlast += LandingBlast;
		Animator.LandingEnded += LandingEnded;
		Animator.HealStartStandEnded += HealStandSetDone;
		Animator.HealShootEnded += HealShootEnded;
		Animator.PhaseTransitionEnd += PhaseTransitionEnd;
		Animator.PumpingStartStandEnded += PumpingStandSetDone;
		Animator.PumpingEndStandEnded += PumpingDone;
		Animator.PoisonVolleyEnded += PoisonVolleyEnd;
		Animator.DeathFallDone += DeathFallDone;

		Bounds.Show(AzmadeaBounds.Type.Phase1);

		// Jump and heal start on a full cooldown, so neither fires at once. poisonVolleyCooldown
		// stays 0 until SwitchPhase sets it.
		jumpCooldown = AzmadeaStats.JumpCooldown;
		healCooldown = AzmadeaStats.HealCooldown;
		loughtTimer = loughtTime;
    }
    
    protected override void Update()
	{
		base.Update();

		// While the phase transition plays, all AI state, including the laugh timer, is frozen.
		if (IsDead() || !IsAIEnabled || !GameLoader.Game || GameLoader.Game.IsPaused() || isPhase2Transition)
			return;
		
		if (loughtTimer > 0f && !isJump && !isHeal)
		{
			loughtTimer -= Time.deltaTime;

			if (loughtTimer <= 0)
			{
				loughtTimer = Random.Range(loughtTime - 3f, loughtTime + 3f);
				PlaySoundEffect(AzmadeaSound.CrazyLought);
			}
		}


		UpdateFallingfromTheSkyState();
		UpdateHealState();
        UpdatePoisonVolleyState();
    }

	/// <summary>
	/// Jump sequence. A timer of -1 is idle, and each timer fires once as it drops below zero. When
	/// the hold ends, the mark's position is saved and the aiming effect is skipped. When the aim
	/// pause ends, the boss reappears at the mark and lands. When the landing timeout ends, the
	/// stun stops and the jump cooldown restarts.
	/// </summary>
	private void UpdateFallingfromTheSkyState()
	{
		if (!isJump)
			return;

		if (jumpHoldTimer >= 0f)
		{
			jumpHoldTimer -= Time.deltaTime;
			if (jumpHoldTimer < 0f)
			{
				aimingEffectEndPosition = aimingEffect.transform.position;
				aimingControl.Skip();
				// Starting this timer in the same frame lets the check below begin counting it
				// down at once.
				aimingDoneTimer = AzmadeaStats.AimingDoneHoldTime;
			}
		}

		if (aimingDoneTimer >= 0f)
		{
			aimingDoneTimer -= Time.deltaTime;
			if (aimingDoneTimer < 0f)
			{
				Enable(true);

				Position = aimingEffectEndPosition;

				Animator.LandingFromTheSky();
			}
		}

		// This check uses > 0, not >= 0, because landingTimeOut rests at 0 until LandingEnded sets
		// it.
		if (landingTimeOut > 0f)
		{
			landingTimeOut -= Time.deltaTime;
			if (landingTimeOut <= 0f)
			{
				Animator.StopStun();
				jumpCooldown = AzmadeaStats.JumpCooldown;
				isJump = false;
			}	
		}
	}

	/// <summary>
	/// Heal sequence. The shot timer fires a shot animation whenever it crosses zero while sludges
	/// remain. Once the counter reaches zero, the heal ends only when every spawned sludge is dead.
	/// All returns true on an empty list, so a HealSludgeCount of 0 ends the heal on the next
	/// frame.
	/// </summary>
	private void UpdateHealState()
	{
		if (!isHeal)
			return;

		if (sludgeDelayShootTimer >= 0f && healSludgeCounter > 0)
		{
			sludgeDelayShootTimer -= Time.deltaTime;
			if (sludgeDelayShootTimer < 0f)
			{
				PlaySoundEffect(AzmadeaSound.Shoot);
				Animator.HealShoot();
			}
		}

		if (healSludgeCounter <= 0)
		{
			if (spawnedHealSludge.All(x => x.IsDead))
				HealEnd();
		}
	}

	void UpdatePoisonVolleyState()
	{
		if (!isPoisonVolley)
		{
			return;
		}

		// pumpingTimer stays -1 until PumpingStandSetDone arms it. Cancelling the stand leads the
		// animator to raise PumpingEndStandEnded, which runs PumpingDone.
		if (pumpingTimer >= 0f)
		{
			pumpingTimer -= Time.deltaTime;
			if (pumpingTimer < 0f)
			{
				Animator.CancelPumpingStand();
			}
		}
	}

	protected override void UpdateCooldowns()
	{
		base.UpdateCooldowns();

		// Cooldowns do not tick while a special is running, so each one counts from the moment
		// that special ends.
		if (isJump || isHeal || isPoisonVolley)
			return;

		jumpCooldown = Mathf.Clamp(jumpCooldown - Time.deltaTime, 0f, float.MaxValue);
		healCooldown = Mathf.Clamp(healCooldown - Time.deltaTime, 0f, float.MaxValue);
		poisonVolleyCooldown = Mathf.Clamp(poisonVolleyCooldown - Time.deltaTime, 0f, float.MaxValue);
	}

	/// <summary>
	/// The first phase checks, in order, the phase switch, the jump and the heal. For example, with
	/// Phase2HealthLevel 0.5 and health 40 of 100, the ratio is 0.4, so the phase switch wins even
	/// if the jump is ready. The second phase only fires volleys.
	/// </summary>
	protected override bool StartSpecialIfNeed()
	{
		if (isJump || isHeal || isPhase2Transition || isPoisonVolley)
		{
			return false;
		}

		if (BodyAnimator.CurrentPhase == FirstPhaseName)
		{
			if (Health / MaxHealth < AzmadeaStats.Phase2HealthLevel)
			{
				StartSwitchPhase();
				return true;
			}

			if (jumpCooldown <= 0)
			{
				StartJump();
				return true;
			}

			if (healCooldown <= 0f && Health / MaxHealth < AzmadeaStats.HealMinHealthLevel)
			{
				StartHealing();
				return true;
			}
		}
        else if (poisonVolleyCooldown <= 0f)
        {
            StartPoisonVolley();
            return true;
        }

        return base.StartSpecialIfNeed();
	}

	private void StartJump()
	{
		CancelMovement();

		Animator.JumpStart();
		PlaySoundEffect(AzmadeaSound.Jump);
		
		// The boss stays immune until LandingEnded, through the whole airborne part.
		IsImmune = true;
		isJump = true;
		// Both timers are idle until JumpEnded arms the hold timer.
		jumpHoldTimer = -1f;
		aimingDoneTimer = -1f;
	}

	private void JumpStart()
	{
        EffectsManager.PlayEffect(azmadeaEffects.Jump, Position, new OneShotEffect.EffectParams(TurnedRight));
    }

	/// <summary>
	/// The boss, its enemy bounds and its HUD indicator are hidden while the aiming mark follows
	/// the target at AimSpeedFactor. The control is kept so UpdateFallingfromTheSkyState can end
	/// the aiming.
	/// </summary>
	private void JumpEnded()
	{
		Bounds.Hide();

		var control = OperationsManager.GetNew();
		aimingControl = control;
		aimingEffect = EffectsManager.PlayEffect(azmadeaEffects.AimingMarkSearch, Position, new AzmadeaAimingMarkEffectSearch.AzmadeaAimingMarkEffectParametrs(control, this, Target, AzmadeaStats.AimSpeedFactor));

		jumpHoldTimer = AzmadeaStats.JumpHoldTime;

		Enable(false);
	}

	/// <summary>
	/// The explosion damage range scales one rolled value. For example, a roll of 100 with factors
	/// 0.5 and 1.5 gives 50 to 150. Stun times are passed as a minimum and maximum.
	/// </summary>
	private void LandingBlast()
	{
		var damage = rollDamage(Stats.StatValue(StatsDB.StatId.AttackPower), Stats.StatValue(StatsDB.StatId.AttackBonus));

		PlaySoundEffect(AzmadeaSound.Landing);

		EffectsManager.PlayEffect(azmadeaEffects.LandingExplosion, Position, new AzmadeaLandingExplosionEffect.AzmadeaLandingExplosionEffectParametrs
		(
			this,
			false,
			AzmadeaStats.LandingExplosionRadius,
			damage * AzmadeaStats.LandingExplosionDamageFactorMin,
			damage * AzmadeaStats.LandingExplosionDamageFactorMax,
			true,
			AzmadeaStats.LandingStunTimeMin,
			AzmadeaStats.LandingStunTimeMax
		));
	}

	private void LandingEnded()
	{
		IsImmune = false;
		// The boss stays stunned for LandingTimeOut before the jump is cleared.
		landingTimeOut = AzmadeaStats.LandingTimeOut;
		Animator.Stun();

		Bounds.Show(AzmadeaBounds.Type.Phase1);
	}

	private void Enable(bool isEnabled)
	{
		BodyAnimator.gameObject.SetActive(isEnabled);
		EnemyBounds.gameObject.SetActive(isEnabled);
		HudIndicator.Disable = !isEnabled;
	}

	#endregion

	#region healing

	/// <summary>
	/// The defence modifiers are recorded in healModifiers, so HealEnd removes exactly the ones
	/// attached here.
	/// </summary>
	private void StartHealing()
	{
		CancelMovement();

		Bounds.Show(AzmadeaBounds.Type.Phase2);

		var modifier1 = new CharacterStatusStatsModifier(0f, StatsDB.StatId.Defence, 0f, AzmadeaStats.HealDefenceFactor);
		var modifier2 = new CharacterStatusStatsModifier(0f, StatsDB.StatId.MagicDefence, 0f, AzmadeaStats.HealDefenceFactor);

		StatusesContainer.AttachStatus(modifier1);
		StatusesContainer.AttachStatus(modifier2);

		healModifiers.Clear();
		healModifiers.Add(modifier1);
		healModifiers.Add(modifier2);

		Animator.DefenseStand();

		healSludgeCounter = AzmadeaStats.HealSludgeCount;
		// The shot timer stays idle until the defence stand finishes.
		sludgeDelayShootTimer = -1f;

		isHeal = true;
	}

	private void HealStandSetDone()
	{
		// A tiny positive value arms the timer, so the first shot fires on the next heal update
		// without waiting HealDelaySludgeShoot.
		sludgeDelayShootTimer = 0.00001f;
	}

	private void HealShootEnded()
	{
		// Each finished shot uses up one sludge, re-arms the delay for the next shot, and spawns
		// the sludge that was just shot.
		healSludgeCounter--;
		sludgeDelayShootTimer = AzmadeaStats.HealDelaySludgeShoot;

		var sludge = new HealSludgeControl(GetRandomHealSludgePosition(), this, AzmadeaSound.SludgeHealingSpawn);
		spawnedHealSludge.Add(sludge);

		sludge.Start();
	}

	private void HealEnd()
	{
		foreach (var modifier in healModifiers)
		{
			StatusesContainer.RemoveStatus(modifier);
		}

		Animator.CancelDefenseStand();

		healCooldown = AzmadeaStats.HealCooldown;
		isHeal = false;

		Bounds.Show(AzmadeaBounds.Type.Phase1);
	}

	private Vector3 GetRandomHealSludgePosition()
	{
		Vector3 zeroPoint = new Vector3(Position.x, Position.y, 0.0f);//this is a workaround to prevent sludge from being spawned in a pit

		// Random.Range with ints returns 0 or 1, so each side is picked about half the time.
		var direction = Random.Range(0, 2) == 0 ? -Vector3.right : Vector3.right;

		var position = GetHealSludgePosition(zeroPoint, direction);
		NavMeshHit hit;
		// If the chosen side has no nav mesh within 1 unit, the other side's point is returned
		// without sampling.
		if (NavMesh.SamplePosition(position, out hit, 1.0f, navigator.areaMask))
		{
			return hit.position;
		}
		else
		{
			return GetHealSludgePosition(zeroPoint, -direction);
		}
	}
	
	private Vector3 GetHealSludgePosition(Vector3 zeroPoint, Vector3 direction)
	{
		// The result is HealSludgeSpawnDistance along x from the boss, plus an offset in the XY
		// plane of random length up to HealSludgeSpawnDeviation. Sin and cos of the same angle
		// make the offset direction unit length.
		var origin = zeroPoint + direction * AzmadeaStats.HealSludgeSpawnDistance;

		var angle = Random.Range(0, 360);
		var deviationUnit = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle));
		var deviation = deviationUnit * Random.Range(0, AzmadeaStats.HealSludgeSpawnDeviation);

		return origin + deviation;
	}

	public void HealingFromSludge()
	{
		// Each sludge restores a fraction of max health, capped at max. For example, with
		// MaxHealth 1000, a factor of 0.1 and health 950, the result is 1000.
		Health = Mathf.Clamp(Health + MaxHealth * AzmadeaStats.HealAmountHealingFactor, 0, MaxHealth);

        EffectsManager.PlayEffect(azmadeaEffects.HealSludge, Position, new OneShotEffect.EffectParams(TurnedRight));

		UpdateHealthIndicator();
	}

	#endregion

	#region phase2

	public void StartSwitchPhase()
	{
		// Setting this flag freezes Update and blocks specials until PhaseTransitionEnd calls
		// SwitchPhase.
		isPhase2Transition = true;
		IsImmune = true;
		CancelMovement();

		BodyAnimator.PhaseTransition(SecondPhaseName);
		PlaySoundEffect(AzmadeaSound.Transition);
	}

	private void PhaseTransitionEnd()
	{
		IsImmune = false;
		SwitchPhase();
	}

	protected void SwitchPhase()
	{
		MultiplyMoveSpeed(AzmadeaStats.Ph2BaseMoveSpeedMultiplicator);
		// The first volley comes 2 seconds after the switch. Later volleys use
		// PoisonVolleyCooldown.
		poisonVolleyCooldown = 2f;

		// Any non-zero Phase makes the sound list return the second-phase walking clip.
		AzmadeaSound.Phase = 1;
		Bounds.Show(AzmadeaBounds.Type.Phase3);
		isPhase2Transition = false;
		// The runaway direction starts at +x. GetDesiredPosition flips it to match the boss's
		// side.
		runawayDirection = Vector3.right;
	}

    #endregion

    #region poison volley

    public void StartPoisonVolley()
    {
		CancelMovement();

		Animator.PumpingStand();
		// The loop's id is kept so PumpingDone can stop that loop.
		pumpingStandSoundId = PlaySoundEffectLoop(AzmadeaSound.PumpingStand);
		pumpingTimer = -1f;

		isPoisonVolley = true;
		// Phase4 bounds show only while pumping. PumpingDone goes back to Phase3.
		Bounds.Show(AzmadeaBounds.Type.Phase4);
	}

	private void PumpingStandSetDone()
	{
		pumpingTimer = AzmadeaStats.PoisonVolleyPumpingTime;
	}

	private void PumpingDone()
	{
		StopSoundEffect(pumpingStandSoundId);
		PlaySoundEffect(AzmadeaSound.Shoot);

		Animator.PoisonVolley();
		Bounds.Show(AzmadeaBounds.Type.Phase3);
	}

	private void PoisonVolleyEnd()
	{
		var control = OperationsManager.GetNew();
		// Stored so onDie can skip a volley that is still in flight.
		volleyControll = control;

		var damage = AzmadeaStats.PoisonVolleyExplosionDamageFactor * rollDamage(
			Stats.StatValue(StatsDB.StatId.AttackPower),
			Stats.StatValue(StatsDB.StatId.AttackBonus)
		);

		// The tick interval is 1 divided by ticks per second. For example, 4 ticks per second
		// gives 0.25 seconds.
		var param = new PoisonVolleyEffect.PoisonVolleyEffectParametrs(control, this, Target, AzmadeaStats.PoisonVolleyShellCount, AzmadeaStats.PoisonVolleyShootDelay, AzmadeaStats.PoisonVolleyAimingTime, AzmadeaStats.PoisonVolleyExplosionRadius, damage, 1 / AzmadeaStats.PoisonTicksPerSecond, AzmadeaStats.PoisonTickDamage, AzmadeaStats.PoisonTicksCount, true);
		EffectsManager.PlayEffect(azmadeaEffects.PoisonVolley, Position, param);

		// Each volley attaches one more move-speed modifier through MultiplyMoveSpeed, and nothing
		// in this class removes it.
		MultiplyMoveSpeed(AzmadeaStats.Ph2CycleMoveSpeedMultiplicator);
		poisonVolleyCooldown = AzmadeaStats.PoisonVolleyCooldown;
		isPoisonVolley = false;
	}

	#endregion

	private void DeathFallDone()
	{
		// The effect is placed 1.5 units behind the facing direction. When facing right, it sits
		// at x-1.5.
		EffectsManager.PlayEffect(azmadeaEffects.DeathFall, Position - (TurnedRight ? Vector3.right : -Vector3.right) * 1.5f, new OneShotEffect.EffectParams(TurnedRight));
	}

	protected override void DeathFinished()
	{
		// Stops the three smoke effects started in onDie.
		foreach (var effect in deathSmokeEffectControl)
			effect.Skip();
		deathSmokeEffectControl.Clear();

		base.DeathFinished();
	}

	void MultiplyMoveSpeed(float multiplicator)
	{
		var status = new CharacterStatusStatsModifier(0f, StatsDB.StatId.MoveSpeed, 0f, multiplicator);
		StatusesContainer.AttachStatus(status);
		// The animator speed is divided by the same factor the stat is multiplied by. For example,
		// a factor of 2 turns an animator MoveSpeed of 1 into 0.5.
		Animator.MoveSpeed /= multiplicator;
	}
}
