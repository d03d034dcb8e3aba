/*
 * One-shot charge effect that adds nothing to the base OneShotEffect.
 */
using UnityEngine;

public class ArcherHeavyShotCharge : OneShotEffect
{

}
