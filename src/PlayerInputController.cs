/*
 * Base for hero input schemes: Update runs the per-frame pipeline, and subclasses supply
 * targeting, facing, skills and movement. Awake caches the hero, the NavMeshAgent and the HUD that
 * the later steps read.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// RequireComponent ensures the GetComponent calls in Awake find both components.
/// </summary>
[RequireComponent(typeof(NavMeshAgent)), RequireComponent(typeof(BaseHeroController))]
public abstract class PlayerInputController : HeroInputController {

	#region HeroInputController successors API
	/// <summary>
	/// Gets the hero controller.
	/// </summary>
	protected BaseHeroController Hero { get; private set; }

	protected virtual void Awake(){
		Hero = GetComponent<BaseHeroController>();
		navigator = GetComponent<NavMeshAgent>();
		HUD = GameLoader.Game.UI.HUD;
		IsActive = true;
	}

	protected NavMeshAgent navigator;

	protected virtual void UpdateTarget(){
	}

	protected abstract void UpdateDesiredDirection();

	/// <summary>
	/// Checks the specials in a fixed order and starts at most one per frame; returning true makes
	/// Update skip movement.
	/// </summary>
	protected virtual bool UpdateUseSkills()
	{
		if (Hero.CanUseSkills())
		{
			if (Hero.IsSpecial1ReadyToUse() && HUD.GetSpecial1ButtonPressed())
			{
				Hero.StartSpecial1();
				return true;
			}
			if (Hero.IsSpecial2ReadyToUse() && HUD.GetSpecial2ButtonPressed())
			{
				Hero.StartSpecial2();
				return true;
			}
			if (Hero.IsSpecial3ReadyToUse() && HUD.GetSpecial3ButtonPressed())
			{
				Hero.StartSpecial3();
				return true;
			}
			if (Hero.IsSpecialExReadyToUse() && HUD.GetSpecialExButtonPressed())
			{
				Hero.StartSpecialEx();
				return true;
			}
		}
		return false;
	}


	protected abstract void UpdateMove();

	protected HudController HUD;

	///Main function
	protected void Update()
	{
		// !GameLoader.Game uses Unity's object check, so a destroyed game also stops input.
		if (!IsActive || Hero.IsDead() || !GameLoader.Game || !GameLoader.Game.IsGameInProgress)
			return;

		UpdateTarget ();

		// During an attack, facing, skills and movement wait unless the attack is in its
		// transition.
		if (!Hero.IsInAttackingState() || Hero.IsAttackTransition){     //if we can rotate hero in attacking direction
			UpdateDesiredDirection();
			if (!UpdateUseSkills() && !Hero.IsImmobilized())
			{
			  UpdateMove();
			}
		}
	}
	#endregion

	#region Dedicated API
	/// <summary>
	/// These do nothing here; subclasses override only what they use.
	/// </summary>
	public override void SetTarget(BaseEnemyController target, Vector3 targetPosition){}

	public override void ResetTarget(){}

	public override void OnDamageReceived (float damage, BaseUnitController sender, BaseUnitController.DamageAttackType attackType) {
	}

	public override void OnEnemyTeleported(BaseEnemyController enemy) {}

	#endregion
}
