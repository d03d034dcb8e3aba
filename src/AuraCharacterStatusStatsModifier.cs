/*
 * Stat modifier status used by auras: it passes -1 as its time to live and hands its multiplier to
 * the base twice. While it runs, it pins its HUD icon to full progress and decides which other
 * statuses may stand beside it.
 */
using UnityEngine;

public class AuraCharacterStatusStatsModifier : CharacterStatusStatsModifierWithEffect
{
    public AuraCharacterStatusStatsModifier(Transform target, StatsDB.StatId stat, float add, float mul, LoopEffect effectPrefab, LoopEffect.LoopEffectParametrs effectParametrs) : 
        this(target, stat, add, mul, effectPrefab, effectParametrs, "AuraStatModifier")
    {}

    /// <summary>
    /// The shorter overload calls this one with the tag "AuraStatModifier", so auras that don't
    /// pass their own tag all share that one tag.
    /// </summary>
    public AuraCharacterStatusStatsModifier(Transform target, StatsDB.StatId stat, float add, float mul, LoopEffect effectPrefab, LoopEffect.LoopEffectParametrs effectParametrs, string statusTag) : 
        base(target, stat, -1, add, mul, effectPrefab, effectParametrs, statusTag, mul)
    {}

    public override bool Update(float deltaTime)
    {
        // Progress is set to 1 on every update, so the icon shows a full bar whatever time the
        // base tracks.
        if (HudIcon)
            HudIcon.SetProgress(1.0f);
        return base.Update(deltaTime);
    }

    /// <summary>
    /// After the base check passes, removeOld is forced to false so no existing status is replaced.
    /// The new status is refused only when the old one has the same tag, so two "AuraStatModifier"
    /// statuses never stack but differently tagged ones do.
    /// </summary>
    protected override bool CanBeAppliedWith(CharacterStatusBase oldStatus, out bool removeOld)
    {
        if (!base.CanBeAppliedWith(oldStatus, out removeOld))
            return false;
        removeOld = false;
        return oldStatus.Tag != Tag;
    }
}
