/*
 * Timed status on Defence with a looping effect, tagged "armorDecrease": it passes 0 as the flat
 * change, defencePenalty as the multiplier and 1 / defencePenalty as the last base argument.
 */
using UnityEngine;

public class ArmorDecreaseStatus: CharacterStatusStatsModifierWithEffect
{
    public ArmorDecreaseStatus(Transform target, LoopEffect effectPrefab,float timeToLive, float defencePenalty) : 
        base(target, StatsDB.StatId.Defence, timeToLive, 0, defencePenalty, effectPrefab, new LoopEffect.LoopEffectParametrs(),"armorDecrease", 1f / defencePenalty )
    {}

    override protected string IconName { get { return "debuff_armor_decrease"; } }

}
