/*
 * Holds the viking's four skill effects and puts each one into the effect cache after the base
 * Awake has run.
 */
using UnityEngine;

public class VikingEffects : BaseEffectsHolder
{
    public BerserkerComboFinishHit ComboFinishHit;
    public SwordOfVengeanceEffect SwordOfVengeance;
    public BerserkerDashEffect Dash;
    public BerserkerAnvilStormEffect AnvilStorm;

    protected override void Awake()
    {
        base.Awake();

        ComboFinishHit.AddToCache();
        SwordOfVengeance.AddToCache();
        Dash.AddToCache();
        AnvilStorm.AddToCache();
    }
}
