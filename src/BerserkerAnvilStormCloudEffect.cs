/*
 * One-shot cloud effect with no behaviour beyond the base OneShotEffect.
 */
using UnityEngine;

public class BerserkerAnvilStormCloudEffect : OneShotEffect
{

}
