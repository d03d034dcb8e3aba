/*
 * Effects holder for the sludge enemy; it adds nothing to BaseEffectsHolder.
 */
using UnityEngine;

public class AzmadeaSludgeEffects : BaseEffectsHolder
{
}
