/*
 * Immobilizing status placed on heroes caught by the troll's net, together with a looping visual.
 * A second net on a hero who is already netted is not added; the existing status keeps the longer
 * of the two remaining times instead. Start plays the loop at the target and immobilizes it, but
 * only if the target is alive and not invulnerable. Stop ends the loop and releases the target.
 */
using UnityEngine;

public class TrollHuntingNetStatusEffect : LoopEffect
{
}

public class TrollHuntingNetStatus : CharacterStatusBase
{
    private const string StatusTag = "trollhuntingnet";

    private readonly BaseUnitController Target;
    private readonly bool ShowIcon;
    private Common.Operations.OperationControl effectControl;
    
    private readonly LoopEffect EffectPrefab;

    public TrollHuntingNetStatus(float timeToLive, BaseUnitController target, LoopEffect effectPrefab) : base(timeToLive)
    {
        Target = target;
        EffectPrefab = effectPrefab;
        // The icon is shown only when the target is the player's own hero.
        ShowIcon = target && target is BaseHeroController && (target as BaseHeroController).IsPlayerAvatar;
        Tag = StatusTag;
    }

    protected override string IconName { get { return ShowIcon ? "debuff_huntingnet" : null; } }

    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (oldStatus.Tag == StatusTag)
        {
            removeOld = false;
            // For example, an existing status with 1.5 s left hit by a new 3 s net is extended to
            // 3 s, and the new status is discarded.
            oldStatus.TimeToLive = Mathf.Max(oldStatus.TimeToLive, TimeToLive);
            return false;
        }
        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }

    public override void Start()
    {
        if (!Target.IsDead() && !Target.isInvulnerable())
        {
            if (effectControl != null)
            {
                // Ends any earlier loop before a new one is started, so only one visual runs at a
                // time.
                effectControl.Skip();
                effectControl = null;
            }
            effectControl = Common.Operations.OperationsManager.GetNew();
            EffectsManager.PlayEffect(EffectPrefab, Target.Position, new LoopEffect.LoopEffectParametrs(effectControl));
            Target.SetImmobilized(true);
        }

        base.Start();
    }

    public override void Stop()
    {
        if (effectControl != null)
        {
            effectControl.Skip();
            effectControl = null;
        }
        // Releases the target even if Start skipped immobilizing it.
        Target.SetImmobilized(false);
        base.Stop();
    }
}
