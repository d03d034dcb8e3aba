/*
 * Looping effect type given to the poisoned rage status as its effect prefab.
 */
using UnityEngine;

public class GoblinPoisonedRageStatusEffect : LoopEffect
{
}
