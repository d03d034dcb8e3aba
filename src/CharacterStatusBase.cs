using System.Collections.Generic;

/// <summary>
/// A status on a unit (buff, debuff, stun...). The unit's CharacterStatusContainer starts it,
/// updates it every frame until Update returns true, and then stops it. A status created with a
/// lifetime of zero or less lasts until it is removed.
/// </summary>
public abstract class CharacterStatusBase
{
    private readonly bool endless;
    private readonly float fullTimeToLive;

    protected CharacterStatusBase(float timeToLive)
    {
        TimeToLive = timeToLive;
        fullTimeToLive = timeToLive;
        endless = timeToLive <= 0f;
    }

    /// <summary>
    /// Seconds left; counts down only for a status made with a positive lifetime.
    /// </summary>
    public float TimeToLive { get; set; }

    /// <summary>
    /// Statuses with the same tag decide in CanBeAppliedWith whether they stack, replace or
    /// refuse each other.
    /// </summary>
    public string Tag { get; protected set; }

    public UnitStatusGroup Groups { get; protected set; }

    /// <summary>
    /// The unit the status is on; null in a container without owner (e.g. a stats preview).
    /// </summary>
    public BaseUnitController Owner { get; private set; }

    /// <summary>
    /// Compared between statuses of one kind to keep the stronger.
    /// </summary>
    public virtual float Strenght
    {
        get { return 1f; }
    }

    public bool IsEndless
    {
        get { return endless; }
    }

    /// <summary>
    /// Name of the HUD icon shown while the status is on the player's avatar; null shows none.
    /// </summary>
    protected virtual string IconName
    {
        get { return null; }
    }

    protected HudStatusIcon HudIcon { get; private set; }

    internal void SetOwner(BaseUnitController owner)
    {
        Owner = owner;
    }

    internal bool CheckCanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        return CanBeAppliedWith(oldStatus, out removeOld);
    }

    public virtual void Start()
    {
        var hero = Owner as BaseHeroController;
        var iconName = IconName;
        if (hero && hero.IsPlayerAvatar && !string.IsNullOrEmpty(iconName) &&
            GameLoader.Game && GameLoader.Game.UI.HUD.StatusesIcons)
        {
            HudIcon = GameLoader.Game.UI.HUD.StatusesIcons.AddStatus(iconName);
            if (HudIcon)
                HudIcon.SetProgress(1f);
        }
    }

    /// <summary>
    /// Returns true when the status is over.
    /// </summary>
    public virtual bool Update(float deltaTime)
    {
        if (endless)
            return false;

        TimeToLive -= deltaTime;
        if (HudIcon)
            HudIcon.SetProgress(fullTimeToLive > 0f ? UnityEngine.Mathf.Clamp01(TimeToLive / fullTimeToLive) : 0f);
        return TimeToLive <= 0f;
    }

    public virtual void Stop()
    {
        if (HudIcon)
        {
            if (GameLoader.Game && GameLoader.Game.UI.HUD.StatusesIcons)
                GameLoader.Game.UI.HUD.StatusesIcons.RemoveIcon(HudIcon);
            HudIcon = null;
        }
    }

    /// <summary>
    /// Asked for every status already on the unit before this one is attached. False refuses this
    /// status; removeOld set to true takes the old one off.
    /// </summary>
    protected virtual bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        removeOld = false;
        return true;
    }

    /// <summary>
    /// Called before the owner deals a regular attack; false cancels the attack's own damage.
    /// </summary>
    public virtual bool BeforeRegularAttack(bool isCritical)
    {
        return true;
    }

    /// <summary>
    /// Adds this status's stat changes to the summed modifiers of the unit.
    /// </summary>
    public virtual void CollectStatModifiers(Dictionary<StatsDB.StatId, StatsDB.StatModifier> modifiers)
    {
    }
}
