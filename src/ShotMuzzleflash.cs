/*
 * One-shot effect type; the powershot plays it at the arrow's start.
 */
using UnityEngine;

public class ShotMuzzleflash : OneShotEffect
{
}
