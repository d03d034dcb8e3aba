/*
 * Heal effect with no behaviour of its own beyond OneShotEffect.
 */
using UnityEngine;

public class HealEffect : OneShotEffect 
{}
