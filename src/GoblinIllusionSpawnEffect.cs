/*
 * One-shot effect type played where goblin illusions appear or vanish.
 */
using UnityEngine;

public class GoblinIllusionSpawnEffect : OneShotEffect
{

}
