/*
 * Drives a hero unit on top of the shared teammate base: it turns input or AI requests into
 * animator calls, runs a combo of three hits plus a finisher, tracks cooldowns for three specials
 * and a kill-charged Ex special, and manages potion slots with their cooldown display. Awake
 * subscribes to animation events raised by HeroSkeletonAnimation, and those events call the attack
 * and special hooks that subclasses override to deal damage. Update ticks cooldowns, refreshes the
 * gamepad only for the player's avatar, and plays queued hit reactions. Start reads
 * IsPlayerAvatar, so SetIsPlayerAvatar has to run before Start for the avatar's buttons and
 * potions to be set up.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using Tutorial;
using Gameplay.Scripts.Bubbles;

public abstract class BaseHeroController : PlayersTeammate 
{
    public Transform pivotArrowsAttacks;
    public Transform pivotPopoverEffects;
	
	public GameObject PlayersAvatarBounds;
	public GameObject HenchmanBounds;

	public int maxCombo = 3;
	public float maxComboDelay = 1f;
    public float attackDistanceX = 2f;
    public float attackDistanceZ = 0.8f;

    protected bool turnedRight = true;
    protected Vector3 currentDirection = Vector3.right;

    protected Vector3 CurrentVelocity = Vector3.zero;

	protected float Special1CooldownTime { get; private set; }
	protected float Special2CooldownTime { get; private set; }
	protected float Special3CooldownTime { get; private set; }
    protected bool SpecialExCharged { get; private set; }

	public bool IsAttackTransition { get; private set; }

	protected float special1Cooldown = 5f;
	protected float special2Cooldown = 5f;
	protected float special3Cooldown = 2f;

	/// <summary>
	/// Per-type potion cooldown length and elapsed time, indexed by (int)PotionType, so the enum's
	/// values have to run from zero without gaps. A type whose length is 0 counts as ready.
	/// </summary>
	private float[] potionsCooldowns = new float[Enum.GetValues(typeof(PotionItemData.PotionType)).Length];
	private float[] potionsCooldownsTime = new float[Enum.GetValues(typeof(PotionItemData.PotionType)).Length];
	/// <summary>
	/// Potions shown on the gamepad; initPotions replaces this list for the avatar, and an entry's
	/// position in it is its potion button index.
	/// </summary>
	private List<HeroStats.EquippedPotionInfo> equippedPotions = new List<HeroStats.EquippedPotionInfo>(2);

	/// <summary>
	/// Makes only the first potion use by this hero report the potion tutorial as completed.
	/// </summary>
	private bool tutorPotionCompleted;

	/// <summary>
	/// Set by the crit roll in StartAttack and cleared when the hit resolves or when any special
	/// starts.
	/// </summary>
	protected bool nextAttackIsCritical;
	/// <summary>
	/// Kills still needed before the Ex special is charged; 0 means charged. Kills count it down,
	/// Start and StartSpecialEx reset it to GetSpecialExMaxPoints, and the RechargeEx potion sets
	/// it to 0.
	/// </summary>
	public int specialExPointsToEnable;
	protected AttackIndex CurrentAttackIndex;
	/// <summary>
	/// Hit reactions are queued here and played by the next Update instead of where the damage or
	/// immobilisation arrives.
	/// </summary>
	private bool playHitAnimationThisFrame;
	public bool ForceBlockAttack;

	/// <summary>
	/// StartAttack advances the combo by incrementing this value, so the declaration order is the
	/// combo order.
	/// </summary>
	protected enum AttackIndex
	{
		Attack1,
		Attack2,
		Attack3,
		AttackFinal,
	}

	protected abstract void AttachHenchmanAI();
	protected abstract void AttachPlayerInput();

    /// <summary>
    /// Debug switches set by the Hack_ methods: immune makes ReceiveDamage return 0, dontDie makes
    /// onDie do nothing at all.
    /// </summary>
    private bool immune = false;
    private bool dontDie = false;

	protected HeroSkeletonAnimation HeroBodyAnimator { get { return BodyAnimator as HeroSkeletonAnimation; } }
	public HeroStats HeroStats { get { return (HeroStats)Stats; } }
	public bool IsPlayerAvatar { get; private set; }

    protected PlayerInfo.HeroId heroId;

	public Vector3 getVelocity()
	{
		return CurrentVelocity;
	}

	public Vector3 getArrowsAttacksPivot()
	{
		return pivotArrowsAttacks.position;
	}

    public override Transform GetPivotPopoverEffects()
    {
        return pivotPopoverEffects;
    }

    public override Transform GetPivotForStatusEffect()
    {
        return pivotArrowsAttacks;
    }

    public HeroInputController InputController
    {
        get { return GetComponent<HeroInputController>(); }
    }

	/// <summary>
	/// Activates exactly one of the two bounds objects, depending on whether this hero is the
	/// avatar.
	/// </summary>
	public void SetIsPlayerAvatar(bool isAvatar)
	{
		IsPlayerAvatar = isAvatar;

		PlayersAvatarBounds.SetActive(isAvatar);
		HenchmanBounds.SetActive(!isAvatar);
	}

	/// <summary>
	/// Any existing input controller is destroyed first, so the controller attached by the subclass
	/// hook does not sit beside the old one.
	/// </summary>
	public void SetAIMode(bool aiMode)
	{
		var inputController = GetComponent<HeroInputController>();
		if(inputController)
		{
			Destroy(inputController);
		}

		if(aiMode)
		{
			AttachHenchmanAI ();
		}
		else
		{
			AttachPlayerInput();
		}
	}

	/// <summary>
	/// Forwards to the henchman AI and to the player input, whichever are present;
	/// OnEnemyTeleported and ResetAITarget below follow the same pattern.
	/// </summary>
	public void SetAITarget(BaseEnemyController targetEnemy, Vector3 targetPosition)
	{
		BaseHenchmanAI henchmanAIScript = gameObject.GetComponent<BaseHenchmanAI>();
		if(henchmanAIScript)
		{
			henchmanAIScript.SetTarget(targetEnemy, targetPosition);
		}

		PlayerInputController playerControllerInput = gameObject.GetComponent<PlayerInputController>();
		if(playerControllerInput)
		{
			playerControllerInput.SetTarget(targetEnemy, targetPosition);
		}
	}

	public void OnEnemyTeleported(BaseEnemyController enemy)
	{
		BaseHenchmanAI henchmanAIScript = gameObject.GetComponent<BaseHenchmanAI>();
		if (henchmanAIScript)
		{
			henchmanAIScript.OnEnemyTeleported(enemy);
		}
		
		PlayerInputController playerControllerInput = gameObject.GetComponent<PlayerInputController>();
		if (playerControllerInput)
		{
			playerControllerInput.OnEnemyTeleported(enemy);
		}
	}

	public void ResetAITarget()
	{
		BaseHenchmanAI henchmanAIScript = gameObject.GetComponent<BaseHenchmanAI>();
		if(henchmanAIScript)
		{
			henchmanAIScript.ResetTarget();
		}
		
		PlayerInputController playerControllerInput = gameObject.GetComponent<PlayerInputController>();
		if(playerControllerInput)
		{
			playerControllerInput.ResetTarget();
		}
	}

	/// <summary>
	/// Does nothing when dead. A slot index past the equipped list, or an unknown potion type, logs
	/// an error and stops before the count, the cooldown or the buttons change.
	/// </summary>
	public void OnUsePotion(int potionSlotIndex)
	{
		if(IsDead())
		{
			return;
		}

		// This runs before the slot is checked, so even a use on an empty slot marks the tutorial
		// complete.
		if(!tutorPotionCompleted)
		{
			tutorPotionCompleted = true;
			TutorialManager.GamePlay.MakeTutorialCompleted(GameTutorial.Potion, () => {});
		}

		if(potionSlotIndex >= equippedPotions.Count)
		{
			Debug.LogError("No potion at slot #" + potionSlotIndex + "!");
			return;
		}

		// potions can be changed in-game!
		HeroStats.EquippedPotionInfo usedPotion = equippedPotions[potionSlotIndex];

		// The potion's data is looked up in ItemsDB by the slot's item id.
		var potionData = ItemsDB.GetItemData(usedPotion.PotionData.ItemId) as PotionItemData;
		switch(potionData.Type)
		{
		case PotionItemData.PotionType.Health:
			// Health potions add Value to current health through SetHealth.
			SetHealth(Health + potionData.Value);
			break;
		case PotionItemData.PotionType.RechargeEx:
			specialExPointsToEnable = 0;
			break;
		default:
			Debug.LogError("Unknown potion type: '" + potionData.Type + "'!");
			return;
		}

		// After a use: lower the slot's count, report the use to the game, start the cooldown for
		// the potion's type, set up the slot button again with the entry, then redraw all potion
		// fills.
		--usedPotion.Count;

		GameLoader.Game.onUsedPotion(potionData);

		startPotionCooldown(potionData.Type, potionData.CooldownTime);

		gamepad.SetupPotionButton(potionSlotIndex, usedPotion);

		updatePotionsButtons();

        EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.HeroHeal, Position, new OneShotEffect.EffectParams(TurnedRight));
	}

    /// <summary>
    /// Runs ForceUpdateStatuses before reading MaxHealth, then fills health and redraws the bar;
    /// onResurrected calls this.
    /// </summary>
    public void SetMaxHealth()
    {
        ForceUpdateStatuses();
        Health = MaxHealth;
        if (IsPlayerAvatar) HUD.InitPlayerHealthBar();
        UpdateHealthIndicator();
    }

    public void Hack_SetImmune(bool isImmune)
    {
        immune = isImmune;
    }

    public void Hack_DontDie()
    { 
        dontDie = true;
    }

    /// <summary>
    /// When immune, returns 0 before the potion tutorial check and before any base damage handling.
    /// </summary>
    public override float ReceiveDamage(DamageType damageType, float damage, bool isCritical, BaseUnitController sender, DamageAttackType attackType)
    {
        if(immune) { return 0f; }

        if (TutorialManager.GamePlay.CheckNeedTutorial(GameTutorial.Potion))
        {
            TutorialManager.GamePlay.Play(GameTutorial.Potion);
        }

        return base.ReceiveDamage(damageType, damage, isCritical, sender, attackType);
    }

	public Vector3 GetDesiredDirection()
	{
		return currentDirection;
	}

	public void SetDesiredDirection(Vector3 direction)
	{
		updateCurrentDirection(direction);
	}

	public void SetCurrentVelocity(Vector3 velocity)
	{
		CurrentVelocity = velocity;
	}

	public float GetMoveSpeed()
	{
		return Stats.StatValue (StatsDB.StatId.MoveSpeed);
	}

	public bool TurnedRight { get { return turnedRight; } }

    /// <summary>
    /// Any state other than Idle or Move counts as attacking, except during a combo transition
    /// window, which is what lets CanUseSkills start skills in that window.
    /// </summary>
    public virtual bool IsInAttackingState()
    {
		return BodyAnimator.CurrentState != CharacterAnimationState.Idle &&
				BodyAnimator.CurrentState != CharacterAnimationState.Move && 
				!IsAttackTransition;
    }

	public void Immobilize()
	{
		CancelMovement();
	}

	public virtual bool CanAttackTarget(BaseEnemyController enemy)
	{
		return enemy && !enemy.IsDead() && !enemy.isInvulnerable();
	}

	protected HeroStats heroStats { get { return (HeroStats)Stats; } }

	/// <summary>
	/// A hit reaction is queued only for non-DOT damage taken while alive and not attacking. The
	/// input controller is told about every hit either way.
	/// </summary>
	protected override void onDamageReceived(float damage, BaseUnitController sender, DamageAttackType attackType)
	{
		if((attackType & DamageAttackType.DotDamage) == 0)
		{
			if(!IsDead() && !IsInAttackingState())
			{
				playHitAnimationThisFrame = true;
			} // attack - no hit animation
		} // not a DOT - hit animation

		if (InputController)
		{
			InputController.OnDamageReceived(damage, sender, attackType);
		}

		base.onDamageReceived(damage, sender, attackType);
	}

    protected override void onDamageDodged()
    {
        BabbleController.Say(CharacterBabble.Dodge);
        base.onDamageDodged();
    }

    protected override void onDamageImmuned()
    {
        BabbleController.Say(CharacterBabble.Immune);
        base.onDamageImmuned();
    }

	/// <summary>
	/// Stun stops movement before playing the stun animation; un-stunning only stops that
	/// animation.
	/// </summary>
	protected override void onStunned(bool stunned)
	{
		if(stunned)
		{
			CancelMovement();
			HeroBodyAnimator.Stun();
		}
		else
		{
			HeroBodyAnimator.StopStun();
		}
	}

	protected override void onImmobilized(bool immobilized)
	{
		if(immobilized)
		{
			CancelMovement();
			playHitAnimationThisFrame = true;
		}
	}

	/// <summary>
	/// The blood splash direction is the sign of the enemy's x minus the hero's x, e.g. enemy at 5,
	/// hero at 2 gives +1. A kill lowers the Ex counter when CanGetSpecialPoints allows, never
	/// below 0.
	/// </summary>
	protected override void onDamageDealed(BaseUnitController enemy, float damageDealed, bool crit, DamageAttackType attackType)
	{
		base.onDamageDealed(enemy, damageDealed, crit, attackType);

		int bloodDirection = (int)Mathf.Sign(enemy.Position.x - Position.x);
        EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.BloodSplash, enemy.Position, new BloodSplashEffect.EffectParams(bloodDirection));

        if(CanGetSpecialPoints() && enemy.IsDead())
		{
			--specialExPointsToEnable;
			if(specialExPointsToEnable < 0)
			{
                specialExPointsToEnable = 0;
			}
		}

        heroStats.OnDamageDealed(this, enemy, attackType);
	}

    protected virtual bool CanGetSpecialPoints()
    {
        return true;
    }

    protected GamepadController gamepad { get { return GameLoader.Game.UI.HUD.Gamepad; } }
    protected HudController HUD { get { return GameLoader.Game.UI.HUD; } }

    /// <summary>
    /// Each special's remaining time falls by the frame time and stops at 0, e.g. a 5 s cooldown
    /// after 3 s leaves 2. SpecialExCharged is recomputed every frame from the kill counter.
    /// </summary>
    protected virtual void UpdateCooldowns()
	{
		if(Special1CooldownTime > 0)
		{
			Special1CooldownTime = Mathf.Max(0, Special1CooldownTime - Time.deltaTime);
		}
		if(Special2CooldownTime > 0)
		{
			Special2CooldownTime = Mathf.Max(0, Special2CooldownTime - Time.deltaTime);
		}
		if(Special3CooldownTime > 0)
		{
			Special3CooldownTime = Mathf.Max(0, Special3CooldownTime - Time.deltaTime);
		}

		SpecialExCharged = (specialExPointsToEnable <= 0);
	}

    protected virtual void UpdateSpecials()
    {
    }

	public bool IsSpecial1ReadyToUse()
	{
        return IsSpecialEnabled(HeroStats.TalantId.Special1) && Special1CooldownTime <= 0;
	}

	public bool IsSpecial2ReadyToUse()
	{
		return IsSpecialEnabled(HeroStats.TalantId.Special2) && Special2CooldownTime <= 0;
	}

	public bool IsSpecial3ReadyToUse()
	{
		return IsSpecialEnabled(HeroStats.TalantId.Special3) && Special3CooldownTime <= 0;
	}
    
	public bool IsSpecialExReadyToUse()
	{
		return IsSpecialExEnabled() && SpecialExCharged;
	}

	/// <summary>
	/// Skills may start from Idle or Move, or during a combo transition window.
	/// </summary>
	public virtual bool CanUseSkills()
	{
		return !IsInAttackingState() || IsAttackTransition;
	}
	
	/// <summary>
	/// Clears the navigator path, the stored velocity and the walk flag, so the hero stands still
	/// until a new move is requested.
	/// </summary>
	public void CancelMovement()
	{
		if(navigator.hasPath)
		{
			navigator.ResetPath();
		}

		CurrentVelocity = Vector3.zero;

		HeroBodyAnimator.Walking = false;
	}

	public virtual void StartWalking()
	{
		HeroBodyAnimator.Walking = true;
	}

    public bool IsSpecialEnabled(HeroStats.TalantId specialId)
	{
        return heroStats.TalantLevel(specialId) > 0;
	}

    public bool IsSpecialExEnabled()
	{
        return heroStats.IsSpecialExEnabled;
	}

	/// <summary>
	/// Subscribes the animator events that drive death, resurrection, attacks, specials and combo
	/// windows; normal and critical attack events both go to AnimEventOnAttack.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();

		if(HeroBodyAnimator == null) 
		{
			Debug.LogError("PlayerControllerBase: BodyAnimator not specified");
		}

		HeroBodyAnimator.DeathFinished += DeathDone;
        HeroBodyAnimator.ResurrectFinished += onResurrected;
        HeroBodyAnimator.AnimEventOnAttack += AnimEventOnAttack;
		HeroBodyAnimator.AnimEventOnCriticalAttack += AnimEventOnAttack;
        HeroBodyAnimator.AnimEventOnSpecial1 += AnimEventOnSpecialAttack1;
        HeroBodyAnimator.AnimEventOnSpecial2 += AnimEventOnSpecialAttack2;
        HeroBodyAnimator.AnimEventOnSpecialEx += AnimEventOnSpecialAttackEx;
		HeroBodyAnimator.AnimEventDoAttackTransition += AnimEventDoAttackTransition;
        HeroBodyAnimator.AnimationEnd += onAnimationEnd;

		if(BabbleController == null) 
		{
			Debug.LogError("PlayerControllerBase: BabbleController not specified");
		}
	}

    /// <summary>
    /// Closes the combo window when any attack animation ends, so the next StartAttack restarts at
    /// Attack1.
    /// </summary>
    public virtual void onAnimationEnd(object sender, Common.EventArgs<CharacterAnimationState> state)
    {
        if (state.Parametr1 == CharacterAnimationState.Attack ||
            state.Parametr1 == CharacterAnimationState.Attack2 ||
            state.Parametr1 == CharacterAnimationState.Attack3 ||
            state.Parametr1 == CharacterAnimationState.Attack4)
        {
            IsAttackTransition = false;
        }
    }

	/// <summary>
	/// For the avatar, skill buttons start full (1), the Ex button starts empty (0), Ex points
	/// start at the maximum, and potion cooldowns are cleared before the slots are filled.
	/// </summary>
	protected override void Start ()
	{
		base.Start();

		if(IsPlayerAvatar)
		{
			gamepad.UpdateAttackButton(1f);
			gamepad.SetSpecial1ButtonEnabled(IsSpecialEnabled(HeroStats.TalantId.Special1));
			gamepad.UpdateSpecial1Button(1f);
			gamepad.SetSpecial2ButtonEnabled(IsSpecialEnabled(HeroStats.TalantId.Special2));
			gamepad.UpdateSpecial2Button(1f);
			gamepad.SetSpecial3ButtonEnabled(IsSpecialEnabled(HeroStats.TalantId.Special3));
			gamepad.UpdateSpecial3Button(1f);
			gamepad.SetSpecialExButtonEnabled(IsSpecialExEnabled());
			gamepad.UpdateSpecialExButton(0);

			specialExPointsToEnable = GetSpecialExMaxPoints();

			for(int i = 0, cnt = Enum.GetValues(typeof(PotionItemData.PotionType)).Length; i < cnt; ++i)
			{
				potionsCooldowns[i] = 0;
				potionsCooldownsTime[i] = 0;
			}

			initPotions();
		}

		// Faces right, applies the equipment visuals, and sets the navigator speed from the
		// MoveSpeed stat.
		HeroBodyAnimator.Direction = CharacterDirection.Right;
        HeroBodyAnimator.RefreshHeroModel(heroStats);

		navigator.speed = Stats.StatValue(StatsDB.StatId.MoveSpeed);
	}

	/// <summary>
	/// With dontDie set this returns before base.onDie. Otherwise it shuts down the collider,
	/// movement and navigator; the animator's DeathFinished event later leads to DeathDone.
	/// </summary>
	public override void onDie ()
	{
        if (dontDie)
            return;
        
		base.onDie ();

		if(IsPlayerAvatar)
		{
			SceneCameraController.Instance.SetTarget(this);
		}

		SetColliderEnabled(false);
		CancelMovement();

		HeroBodyAnimator.Die();
		navigator.enabled = false;
	}
	
	/// <summary>
	/// Nothing past base.Update runs while dead or while no game is in progress.
	/// </summary>
	protected override void Update () 
	{
		base.Update();

		if(IsDead() || !GameLoader.Game || !GameLoader.Game.IsGameInProgress)
		{
			return;
		}

		UpdateSquadAI();
		UpdateCooldowns();

		if(IsPlayerAvatar)
		{
			updatePotionsCooldowns();

			// Fills show the elapsed fraction: special1Cooldown 5 with 2 s left gives (5-2)/5 =
			// 0.6. With an Ex maximum of 1, one point left gives 0 and none left gives 1.
			HUD.Gamepad.UpdateSpecial1Button((special1Cooldown - Special1CooldownTime) / special1Cooldown);
			HUD.Gamepad.UpdateSpecial2Button((special2Cooldown - Special2CooldownTime) / special2Cooldown);
			HUD.Gamepad.UpdateSpecial3Button((special3Cooldown - Special3CooldownTime) / special3Cooldown);
			HUD.Gamepad.UpdateSpecialExButton((GetSpecialExMaxPoints() - specialExPointsToEnable)/(float)GetSpecialExMaxPoints());
		}

		// Walk playback speed is navigator speed relative to BaseMoveSpeed, e.g. 6 over 4 plays at
		// 1.5x.
		HeroBodyAnimator.MoveSpeed = navigator.speed / BaseMoveSpeed;
		HeroBodyAnimator.AttackSpeed = Stats.StatValue(StatsDB.StatId.AttackSpeed);

		// A queued hit cancels movement and plays Hit, and UpdateSpecials is skipped for that
		// frame.
		if(playHitAnimationThisFrame)
		{
			playHitAnimationThisFrame = false;
			CancelMovement();
			HeroBodyAnimator.Hit();
		}
		else
		{
			UpdateSpecials();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

    /// <summary>
    /// Kills needed to charge Ex; Update divides by this value, so an override has to keep it above
    /// 0.
    /// </summary>
    protected virtual int GetSpecialExMaxPoints()
    {
        return 1;
    }

	/// <summary>
	/// Cooldowns are kept per potion type, so two slots holding the same type share one cooldown.
	/// </summary>
	private void startPotionCooldown(PotionItemData.PotionType type, float cooldown)
	{
		potionsCooldowns[(int)type] = cooldown;
		potionsCooldownsTime[(int)type] = 0;
	}

	/// <summary>
	/// Slots left over up to index 2 are cleared with null; e.g. two potions fill buttons 0 and 1
	/// and clear 2.
	/// </summary>
	private void initPotions()
	{
		equippedPotions = heroStats.GetEquippedPotions();

		int buttonIndex = 0;
		foreach(var potion in equippedPotions)
		{
			gamepad.SetupPotionButton(buttonIndex++, potion);
		}
		for(; buttonIndex < 3; ++buttonIndex)
		{
			gamepad.SetupPotionButton(buttonIndex, null);
		}
	}

	public IEnumerable<HeroStats.EquippedPotionInfo> EquippedPotions { get { return equippedPotions; } }

	/// <summary>
	/// Advances each type's elapsed time up to its length, then redraws the buttons.
	/// </summary>
	private void updatePotionsCooldowns()
	{
		for(int i = 0, cnt = Enum.GetValues(typeof(PotionItemData.PotionType)).Length; i < cnt; ++i)
		{
			if(potionsCooldownsTime[i] < potionsCooldowns[i])
			{
				potionsCooldownsTime[i] = Mathf.Min(potionsCooldowns[i], potionsCooldownsTime[i] + Time.deltaTime);
			}
		}

		updatePotionsButtons();
	}

	/// <summary>
	/// While cooling, the remaining fraction is passed, e.g. 10 s length with 4 s elapsed gives
	/// (10-4)/10 = 0.6; a ready type, including one with length 0, gets 1.
	/// </summary>
	private void updatePotionsButtons()
	{
		int buttonIndex = 0;

		foreach(var potion in equippedPotions)
		{
			if(potionsCooldownsTime[(int)potion.PotionData.Type] < potionsCooldowns[(int)potion.PotionData.Type])
			{
				gamepad.UpdatePotionButton(buttonIndex++, (potionsCooldowns[(int)potion.PotionData.Type] - potionsCooldownsTime[(int)potion.PotionData.Type]) / potionsCooldowns[(int)potion.PotionData.Type] );
			}
			else
			{
				gamepad.UpdatePotionButton(buttonIndex++, 1f);
			}
		}
	}

	/// <summary>
	/// The direction is normalized; when x is 0 the facing stays as it was. E.g. (-3,0,4) becomes
	/// (-0.6,0,0.8), so turnedRight is false and the model turns 180 degrees about Y.
	/// </summary>
	private void updateCurrentDirection(Vector3 direction)
	{
		currentDirection = direction;
		currentDirection.Normalize();
		
		float degreeAngle = Mathf.Asin(currentDirection.z) / Mathf.Deg2Rad; 
		if(currentDirection.x < 0)
		{
			degreeAngle = 180 - degreeAngle;
		}
		
		if(currentDirection.x != 0)
		{
            turnedRight = currentDirection.x > 0;
            HeroBodyAnimator.transform.localRotation = turnedRight ? Quaternion.Euler(0, 0, 0) : Quaternion.Euler(0, 180, 0);//rotates model
		}
	}

    /// <summary>
    /// Only the avatar has a HUD health bar to update.
    /// </summary>
    protected override void UpdateHealthIndicator()
    {
        if (IsPlayerAvatar)
        {
            HUD.SetPlayerHealth(Health);
        }
    }
	
	/// <summary>
	/// The Ex special is not affected; its charge depends only on kills.
	/// </summary>
	public virtual void SkipSpecialsCooldown()
	{
		Special1CooldownTime = 0;
		Special2CooldownTime = 0;
		Special3CooldownTime = 0;
	}

	/// <summary>
	/// Does nothing while ForceBlockAttack is set. Rolls the crit for this swing and stops movement
	/// before picking the combo step.
	/// </summary>
	public virtual void StartAttack()
	{
        if (ForceBlockAttack)
            return;
        
        nextAttackIsCritical = rollChanceStat(StatsDB.StatId.CritChance, 1f);

        if(nextAttackIsCritical)
        {
            BabbleController.Say(CharacterBabble.Crit);
        }
		CancelMovement();

		// Inside a transition window the combo moves one step on; otherwise it restarts. An
		// increment past AttackFinal lands in the default branch, which only logs.
		if(IsAttackTransition)
		{
			++CurrentAttackIndex;
		}
		else
		{
			CurrentAttackIndex = AttackIndex.Attack1;
		}
		IsAttackTransition = false;
		
		switch(CurrentAttackIndex)
		{
		case AttackIndex.Attack1:
			HeroBodyAnimator.Attack();
			break;
		case AttackIndex.Attack2:
			HeroBodyAnimator.Attack2();
			break;
		case AttackIndex.Attack3:
			HeroBodyAnimator.Attack3();
			break;
		case AttackIndex.AttackFinal:
			HeroBodyAnimator.FinalCombo();
			break;
		default:
			Debug.LogError("Unknown attack index: " + CurrentAttackIndex);
			break;
		}
	}
	
	/// <summary>
	/// Only starts when the talent is learned and the cooldown is over; the cooldown starts with
	/// the animation, while the effect comes later from makeSpecial1 via the animation event.
	/// Special2 and Special3 below work the same way.
	/// </summary>
	public virtual void StartSpecial1()
	{
		if(IsSpecial1ReadyToUse())
		{
            nextAttackIsCritical = false;
			CancelMovement();
            HeroBodyAnimator.Special1();
			Special1CooldownTime = special1Cooldown;
		}
	}

	public virtual void StartSpecial2()
	{
		if(IsSpecial2ReadyToUse())
		{
            nextAttackIsCritical = false;
			CancelMovement();
            HeroBodyAnimator.Special2();
            Special2CooldownTime = special2Cooldown;
		}
	}

	public virtual void StartSpecial3()
	{
		if(IsSpecial3ReadyToUse())
		{
            nextAttackIsCritical = false;
			CancelMovement();
			HeroBodyAnimator.Special3();
            Special3CooldownTime = special3Cooldown;
		}
	}
	
	/// <summary>
	/// Using Ex resets the kill counter to the maximum, which makes the Ex special uncharged again.
	/// </summary>
	public virtual void StartSpecialEx()
	{
		if (IsSpecialExReadyToUse())
		{
            nextAttackIsCritical = false;
			CancelMovement();
			HeroBodyAnimator.SpecialEx();
            specialExPointsToEnable = GetSpecialExMaxPoints();
		}
	}
	
	/// <summary>
	/// Runs at the hit frame of every combo animation. If the statuses veto the regular attack, no
	/// damage hook runs and the pending crit is dropped.
	/// </summary>
	private void AnimEventOnAttack()
	{
        if (StatusesContainer.BeforeRegularAttack(nextAttackIsCritical))
		{
			if(CurrentAttackIndex == AttackIndex.AttackFinal)
			{
                makeComboFinishAttack();
			}
            else
            {
                makeAttack();
            }
		}
        else
        {
            nextAttackIsCritical = false;
        }
	}

    /// <summary>
    /// Override points for damage; overrides of the attack hooks should clear nextAttackIsCritical
    /// as these do.
    /// </summary>
    protected virtual void makeAttack() 
    { 
        nextAttackIsCritical = false;
    }

    protected virtual void makeComboFinishAttack() 
    {
        nextAttackIsCritical = false;
    }

    protected virtual void makeSpecial1() { }
    protected virtual void makeSpecial2() { }
    protected virtual void makeSpecialEx() { }

    private void AnimEventOnSpecialAttack1()
	{
        makeSpecial1();
	}

	private void AnimEventOnSpecialAttack2()
	{
        makeSpecial2();
	}
	
	private void AnimEventOnSpecialAttackEx()
	{
        makeSpecialEx();
	}

	/// <summary>
	/// Opens the combo window; StartAttack advances the combo only while this is true.
	/// </summary>
	private void AnimEventDoAttackTransition()
	{
		IsAttackTransition = true;
	}

	/// <summary>
	/// onHeroDied is deferred to the end of the frame through a coroutine.
	/// </summary>
	private void DeathDone()
	{
		StartCoroutine(DieAtEndOfFrame());
	}

	private IEnumerator DieAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();

		GameLoader.Game.onHeroDied(this);
	}
	
	public virtual void Victory()
	{
		HeroBodyAnimator.Win();
		CancelMovement();
	}

	/// <summary>
	/// Plays the revive animation and effect; health is refilled in onResurrected once the
	/// animator's ResurrectFinished fires.
	/// </summary>
	public void Revive()
	{
		HeroBodyAnimator.Revive();
		EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.HeroRevive, this.transform.position, new OneShotEffect.EffectParams(true));
	}

    protected override void onResurrected()
    {
        base.onResurrected();
        SetMaxHealth();
    }
}
