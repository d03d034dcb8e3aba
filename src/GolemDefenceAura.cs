/// <summary>
/// An aura that gives the owning golem and every captured unit a Defence modifier built from Add
/// and Mul, all under one shared tag. The owner and the captured units get different loop effects,
/// taken from the golem's GolemEffects. Owner must be a GolemEnemyController.
/// </summary>
public class GolemDefenceAura : PersonalizedUnitAura
{
    private const string DefenceAuraTag = "DefenceAura";

    public float Add;
    /// <summary>
    /// Defaults to 1.0 so the Defence multiplier is neutral until GolemEnemyController sets it from
    /// Special1DefenceFactor.
    /// </summary>
    public float Mul = 1.0f;

    override protected CharacterStatusBase GetCapturedUnitStatus(BaseUnitController unit)
    {
        return new AuraCharacterStatusStatsModifier(unit.transform, StatsDB.StatId.Defence, Add, Mul, ((GolemEnemyController)Owner).golemEffects.DefenceAuraTarget, new LoopEffect.LoopEffectParametrs(), DefenceAuraTag);
    }
    override protected CharacterStatusBase GetOwnerStatus(BaseUnitController unit)
    {
        return new AuraCharacterStatusStatsModifier(unit.transform, StatsDB.StatId.Defence, Add, Mul, ((GolemEnemyController)Owner).golemEffects.DefenceAuraOwner, new LoopEffect.LoopEffectParametrs(), DefenceAuraTag);
    }
}
