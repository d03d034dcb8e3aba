using Common.Operations;

/// <summary>
/// Stuns its owner for a time and shows the stun marker over it. A stun of no length, or on a
/// dead or invulnerable unit, does nothing and ends at once. A second stun only lengthens the
/// running one.
/// </summary>
public class StunStatus : CharacterStatusBase
{
    private const string StatusTag = "stun";

    private bool stunned;
    private OperationControl effectControl;

    public StunStatus(float timeToLive) : base(timeToLive)
    {
        Tag = StatusTag;
    }

    protected override string IconName
    {
        get { return "debuff_stun"; }
    }

    public override void Start()
    {
        base.Start();
        if (TimeToLive > 0f && Owner && !Owner.IsDead() && !Owner.isInvulnerable())
        {
            Owner.SetStunned(true);
            stunned = true;

            if (EffectsManager.Instance && EffectsManager.Instance.CommonEffects.StunStatus)
            {
                effectControl = OperationsManager.GetNew();
                EffectsManager.PlayEffect(EffectsManager.Instance.CommonEffects.StunStatus, Owner.Position,
                    new StunStartEffect.StunStartEffectPrametrs(effectControl, Owner.transform, Owner.GetStunEffectPosition()));
            }
        }
    }

    public override bool Update(float deltaTime)
    {
        return !stunned || base.Update(deltaTime);
    }

    public override void Stop()
    {
        if (effectControl != null)
        {
            effectControl.Skip();
            effectControl = null;
        }
        if (stunned && Owner)
        {
            Owner.SetStunned(false);
        }
        stunned = false;
        base.Stop();
    }

    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (oldStatus.Tag == StatusTag)
        {
            removeOld = false;
            oldStatus.TimeToLive = UnityEngine.Mathf.Max(oldStatus.TimeToLive, TimeToLive);
            return false;
        }
        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }
}
