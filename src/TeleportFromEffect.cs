/*
 * One-shot effect type played at the point the goblin blinks away from.
 */
using UnityEngine;

public class TeleportFromEffect : OneShotEffect
{

}
