/*
 * One-shot effect type played at the goblin's blink destination.
 */
using UnityEngine;

public class TeleportToEffect : OneShotEffect
{

}
