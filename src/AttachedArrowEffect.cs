/*
 * Sprite attached to a unit bone, such as an arrow. Initialize activates the bone, parents the
 * effect to it, sets its rotation and restores the sprite's original colour. Each fixed update
 * checks the operation control, and a skipped operation triggers the fade. DestroyOnAlpha fades
 * the sprite to transparent and then ends the effect, which deactivates the bone again. Parametrs
 * is set only by InitializeInternal, and FixedUpdate and onEffectDone read it.
 */
using System;
using UnityEngine;
using System.Collections;
using Common.Operations;
using System.Collections.Generic;

public abstract class AttachedArrowEffect : EffectPlayerBase
{
	public SpriteRenderer Sprite;
	public GRAudioClip Sound;
	protected EffectParams Parametrs;
	
	/// <summary>
	/// With no sprite the colour reads as transparent black and writes are ignored, so
	/// DestroyOnAlpha starts at alpha 0 and finishes on its first step.
	/// </summary>
	private Color SpriteColor
	{
		get{
			if (Sprite==null)
				return new Color(0,0,0,0);
			return Sprite.color;
		} 
		set{ if (Sprite!=null)
				Sprite.color = value; }
	}
	/// <summary>
	/// Captured in Awake and written back on each Initialize, so a sprite left faded by a previous
	/// run becomes visible again.
	/// </summary>
	private Color startColor;
	
	[Serializable]
	public class EffectParams: EffectParamsBase
	{ 
	    public readonly UnityBone.Bone ParentBone;
		public readonly Quaternion Rotation;
		public readonly float FlyingDirectionSign;
		public readonly IExecutorOperationControl ExecutorOperationControl;
		
		public EffectParams(UnityBone.Bone parent, Quaternion rotation, float flyingDirectionSign, IExecutorOperationControl executorOperationControl)
		{
		    ParentBone = parent;
			Rotation = rotation;
			FlyingDirectionSign = flyingDirectionSign;
			ExecutorOperationControl = executorOperationControl;
		}		
	}
	
	protected override void InitializeInternal (EffectParamsBase prms)
	{
	    Parametrs = prms as EffectParams;
		if (Parametrs == null)
		{
		    Debug.LogError("AttachedArrow.InitializeInternal:  not suitable parametrs");
		    return;
		}
		
		if (Parametrs.ParentBone)
		    Parametrs.ParentBone.Activate(true);
		Quaternion tempRot = Parametrs.Rotation;
		// A negative flying direction turns the sprite 180 degrees around Z, so it points the
		// other way.
		if (Parametrs.FlyingDirectionSign < 0)
			tempRot *= Quaternion.AngleAxis(180, Vector3.forward);
		
		// With no bone the effect is unparented and stays in world space.
		transform.parent = Parametrs.ParentBone ? Parametrs.ParentBone.transform : null;
		transform.rotation = tempRot;
		SpriteColor = startColor;
		
		playSoundEffect(Sound);
	}
    
	public float TimeForDestroyOnAlpha = 1f;
	
	protected void Awake()
	{
	 	startColor = SpriteColor;
	}
	protected virtual void FixedUpdate()
	{
		// Once the operation is finished nothing more happens here. A skipped operation starts the
		// fade and ends the operation in the same tick.
		if (Parametrs.ExecutorOperationControl!=null)
		{
			if (Parametrs.ExecutorOperationControl.Finished)
				return;
			else
				if (Parametrs.ExecutorOperationControl.Skipped)
				{
					StartCoroutine(DestroyOnAlpha());
					Parametrs.ExecutorOperationControl.OnOperationEnd();
				}
		}
	}
	
	/// <summary>
	/// Fades alpha linearly from its current value to zero over TimeForDestroyOnAlpha seconds, then
	/// detaches from the bone and ends the effect.
	/// </summary>
	protected IEnumerator DestroyOnAlpha()
	{	
	    float startAplha = SpriteColor.a; 
		float startTime = Time.time;
		float newAlpha = startAplha;
		while (true) 
		{
			// Example: start alpha 0.8 and duration 1 give 0.8 - 0.5 * 0.8 = 0.4 after half a
			// second. The loop stops once the value reaches 0.
			newAlpha = startAplha - (Time.time - startTime)/TimeForDestroyOnAlpha * startAplha;
			if (newAlpha<=0)
				break;
			
			SpriteColor = new Color(SpriteColor.r, SpriteColor.g, SpriteColor.b, newAlpha);
			// Unity treats a yielded plain value as a wait of one frame, so the fade advances once
			// per frame.
			yield return 3;
		}
		transform.parent = null;
		onEffectDone();
	}
	
	/// <summary>
	/// Deactivates the bone that InitializeInternal activated before the effect is freed.
	/// </summary>
	protected override void onEffectDone()
	{
		if (Parametrs.ParentBone)
		    Parametrs.ParentBone.Activate(false);
		base.onEffectDone();
	}
}
