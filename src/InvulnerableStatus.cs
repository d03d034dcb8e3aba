/// <summary>
/// Makes its owner immune to all damage while it lasts and shows the invulnerability bubble. A
/// second one with the same tag only lengthens the first.
/// </summary>
public class InvulnerableStatus : BaseCharacterStatusWithEffect
{
    /// <summary>
    /// Set only when Start found an owner, so Stop turns invulnerability off only if this status
    /// turned it on.
    /// </summary>
    private bool invulnerableSet;

    public InvulnerableStatus(float timeToLive)
        : base(timeToLive, EffectsManager.Instance ? EffectsManager.Instance.CommonEffects.InvulnerableStatus : null)
    {
        // The tag comes from the virtual StatusTag, so a subclass that overrides it stacks
        // separately from this class.
        Tag = StatusTag;
    }

    protected virtual string StatusTag
    {
        get { return "InvulnerableStatus"; }
    }

    public override EffectPlayerBase.EffectParamsBase SpawnEffectParameters()
    {
        return new InvulnerableStatusEffect.InvulnerableStatusEffectParameters(StatusEffectHandler, Owner);
    }

    public override void Start()
    {
        base.Start();
        if (Owner)
        {
            Owner.SetInvulnerable(true);
            invulnerableSet = true;
        }
    }

    public override void Stop()
    {
        base.Stop();
        if (invulnerableSet && Owner)
        {
            Owner.SetInvulnerable(false);
        }
        // Cleared whether or not there is an owner, so a second Stop changes nothing.
        invulnerableSet = false;
    }

    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (oldStatus.Tag == Tag)
        {
            // The new status is never added and the old one stays. With 3 s left on the old one
            // and 5 s on the new one, the old one gets 5 s. An endless status on either side
            // leaves the time as it is.
            removeOld = false;
            if (!oldStatus.IsEndless && !IsEndless)
            {
                oldStatus.TimeToLive = UnityEngine.Mathf.Max(oldStatus.TimeToLive, TimeToLive);
            }
            return false;
        }
        return base.CanBeAppliedWith(oldStatus, out removeOld);
    }
}
