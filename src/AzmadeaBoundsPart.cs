/*
 * Turns a boundary part on and starts its particle system. Hide stops that start if it is still
 * pending, then deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class AzmadeaBoundsPart : MonoBehaviourExt
{
	public ParticleSystem RootSystem;

	private IEnumerator playEnum;

	public void Show()
	{
		gameObject.SetActive(true);
		playEnum = Play();
		StartCoroutine(playEnum);
	}

	private IEnumerator Play()
	{
		RootSystem.Play();
		yield break;
	}

	public void Hide()
	{
		// Before the first Show, playEnum is null, so there is nothing to stop.
		if (playEnum != null)
		{
			StopCoroutine(playEnum);
		}
		gameObject.SetActive(false);
	}
}
