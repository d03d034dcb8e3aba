/*
 * Plays the Animator's "Start" state each frame until layer 0 reaches "End" or the operation
 * control reports a skip. It then stops playback, notifies the control (or the handler if there is
 * no control), and raises effect completion. Initialization stores the cast parameters before
 * starting the coroutine, which reads them.
 */
using UnityEngine;
using System.Collections;
using System;
using Common.Operations;

public abstract class AnimatorEffect : EffectPlayerBase
{
	protected AnimatorEffectParametrs Parametrs;
	public Animator Animator;
	public GRAudioClip Sound;

	protected override void InitializeInternal (EffectParamsBase prms)
	{
		// Throws InvalidCastException if the caller passes any other EffectParamsBase subtype.
		Parametrs = (AnimatorEffectParametrs) prms;
		StartCoroutine(WaitAndDone());
		if (Sound != null) playSoundEffect(Sound);
	}
	
	private IEnumerator WaitAndDone() {
		Animator.Play("Start");
		// With no control, the loop can only end when the animator enters "End".
		while(!Animator.GetCurrentAnimatorStateInfo(0).IsName("End"))
		{
			if(Parametrs.Control != null && Parametrs.Control.Skipped)
				break;
			yield return 0;
		}
		Animator.StopPlayback();
		if (Parametrs.Control != null)
			Parametrs.Control.OnOperationEnd();
		else if (Parametrs.Handler != null)
			Parametrs.Handler();
		onEffectDone ();
	}

	public class AnimatorEffectParametrs : EffectParamsBase
	{
		public readonly IExecutorOperationControl Control;
		public readonly Action Handler;

		public AnimatorEffectParametrs () {}

		public AnimatorEffectParametrs (IExecutorOperationControl control)
		{
			this.Control = control;
		}

		public AnimatorEffectParametrs (Action handler)
		{
			this.Handler = handler;
		}
	}
}
