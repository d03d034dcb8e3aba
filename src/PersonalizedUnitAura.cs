/*
 * Aura that hands one status to its owner and another to every other unit it captures. It can also
 * leave the owner out of the captured set entirely.
 */
using UnityEngine;

public abstract class PersonalizedUnitAura : UnitAura
{
    public BaseUnitController Owner;
    public bool ExcludeOwner = false;

    protected PersonalizedUnitAura()
        : base()
    {

    }

    /// <summary>
    /// An owner assigned before Awake is kept; otherwise the controller on the same GameObject is
    /// used.
    /// </summary>
    protected void Awake()
    {
        if (Owner == null)
            Owner = GetComponent<BaseUnitController>();
    }

    protected override bool CheckUnit(BaseUnitController unit)
    {
        // Reduces to !ExcludeOwner || unit != Owner, applied on top of the base unit check.
        return base.CheckUnit(unit) && (!ExcludeOwner || (ExcludeOwner && unit != Owner));
    }

    protected override CharacterStatusBase GetStatus(BaseUnitController target)
    {
        if (target == Owner)
            return GetOwnerStatus(target);

        return GetCapturedUnitStatus(target);
    }

    protected abstract CharacterStatusBase GetOwnerStatus(BaseUnitController unit);

    protected abstract CharacterStatusBase GetCapturedUnitStatus(BaseUnitController unit);
    
}
