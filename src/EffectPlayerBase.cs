/*
 * Base for pooled visual effects. AddToCache registers a prefab with EffectsManager. Initialize
 * fires the Animator's PlayEffect trigger, if there is an Animator, then runs the subclass's
 * InitializeInternal. onEffectDone waits for the end of the frame before handing the player back
 * through EffectsManager.FreeEffectPlayer. The sound helpers return the value from AudioManager,
 * or 0 when there is nothing to play.
 */
using UnityEngine;
using System.Collections;

public abstract class EffectPlayerBase : MonoBehaviourExt
{
	public class EffectParamsBase {}
	
	#region Creation and Initialization
    public virtual void AddToCache()
    {
        EffectsManager.AddEffectPrefab (this);
    }

	#endregion

	/// <summary>
	/// By default the name is the runtime class name. Subclasses such as BloodSplashEffect extend
	/// it to tell variants apart.
	/// </summary>
	public virtual string EffectName 
	{
		get
		{
			return GetType().Name;
		}
	}
	
	public void Initialize(EffectParamsBase prms)
	{
		Animator animator = gameObject.GetComponent<Animator>();
		if (animator)
			animator.SetTrigger("PlayEffect");
		
		InitializeInternal(prms);
	}
	
	protected virtual void InitializeInternal(EffectParamsBase prms) {}
	#region	Destroy effects
	protected virtual void onEffectDone () 
	{ 
		// The player is freed only after the current frame ends, so other work done this frame
		// still sees it in place.
		StartCoroutine("DieAtEndOfFrame"); 
	}
	
	private IEnumerator DieAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		EffectsManager.FreeEffectPlayer(this);
	}
	#endregion
	
	#region Sounds
	public float playSoundEffect(GRAudioClip sound)
	{
		// The cast sends both overloads through one path that returns 0 when the clip is null or
		// there is no AudioManager instance.
		return playSoundEffect((IGRAudioClip)sound);
	}
	public float playSoundEffect(IGRAudioClip sound)
	{
		if (sound == null) 
			return 0;
		if (AudioManager.Instance) 
			return AudioManager.Instance.PlayEffect(sound);
		return 0;
	}
	#endregion
}
