/*
 * Timed shield status that raises block chance and block amount through stat modifiers. Start
 * spawns a ShieldUpStatusEffect on the target, and Stop turns that effect off. A new shield
 * replaces an existing one only when it is stronger.
 */
using BitStrap;
using UnityEngine;

public class ShieldUpStatus : CharacterStatusStatsModifier
{
	private const string ShieldUpStatusTag = "shield";
	private ShieldUpStatusEffect effect = null;
	private Transform target;
	private float strenght;
	
	public ShieldUpStatus(Transform target_, float timeToLive, float blockChance, float blockAmount):base(timeToLive)
    {
        Tag = ShieldUpStatusTag;
        TimeToLive = timeToLive;
		target = target_;
		modifiers.Add(StatsDB.StatId.BlockChance, new StatsDB.StatModifier(0, blockChance));
		modifiers.Add(StatsDB.StatId.BlockAmount, new StatsDB.StatModifier(blockAmount, 1));
		// Strength grows with amount and falls with chance. Example: chance 0.25 and amount 40
		// give 0.75 * 40 = 30.
		strenght = (1f - blockChance) * blockAmount;
	}

	/// <summary>
	/// The local strength is scaled by the base class's strength.
	/// </summary>
	public override float Strenght { get { return base.Strenght * strenght; } }

	public void AttachEffect(ShieldUpStatusEffect effect_)
	{
		effect = effect_;
	}

	public override void Start ()
	{
		// The effect also calls AttachEffect with itself during Initialize, so the field is set
		// twice to the same object.
		effect = (ShieldUpStatusEffect)EffectsManager.PlayEffect(
		            EffectsManager.Instance.CommonEffects.ShieldUpStatus,
		            target.position,
		            new ShieldUpStatusEffect.EffectParams(this, target));
		
		base.Start ();
	}

	public override void Stop ()
	{
	    if (effect != null)
		{
			effect.TurnOff();
			effect = null;
		}
		target = null;
	    base.Stop ();
	}
	
	/// <summary>
	/// A shield of equal or lower strength is rejected and the old one kept. A strictly stronger
	/// one replaces it. Other tags are left to the base rule.
	/// </summary>
	protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
	{
		if (oldStatus.Tag == Tag)
		{
			if (Strenght <= oldStatus.Strenght)
			{
				removeOld = false;
				return false;
			}

			removeOld = true;
			return true;
		}
		
		return base.CanBeAppliedWith(oldStatus, out removeOld);
	}
}
