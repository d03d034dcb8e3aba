/*
 * Poison status loop with no behaviour of its own beyond LoopEffect.
 */
using UnityEngine;

public class PoisonStatusEffect : LoopEffect
{
}
