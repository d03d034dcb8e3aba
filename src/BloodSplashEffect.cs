/*
 * Spine blood splash. It is mirrored to the left when its direction is negative and ends as soon
 * as its animation reports the end.
 */
using System;
using Common;
using Miscellaneous.Effects.SpineEffects;
using Spine;
using UnityEngine;

public class BloodSplashEffect : BaseSpineEffect
{
	public override string EffectName
	{
		get
		{
			// The variant number is appended, so each blood drop prefab gets its own name.
			// Example: type 2 gives the base name followed by 2.
			return base.EffectName+BloodDropsType;
		}
	}

	public class EffectParams : EffectParamsBase
	{
		public readonly int ToRightDirection;

		public EffectParams(int toRightDirection)
		{
			ToRightDirection = toRightDirection;
		}
	}
	
	public int BloodDropsType=0;
	
	protected override void InitializeInternal (EffectParamsBase prms)
	{
		base.InitializeInternal(prms);
		var _prms = prms as EffectParams;
		// Only a negative direction mirrors the effect. Zero or a positive value leaves the
		// current scale as it is.
		if (_prms.ToRightDirection<0) transform.localScale = new Vector3(-1,1,1);
		SkeletonAnimation.End();
	}
	protected override void AnimationEnd(object sender, EventArgs<EffectAnimationState> e)
	{
		base.AnimationEnd(sender, e);
		// Every animation end finishes this effect.
		onEffectDone();
	}


}
