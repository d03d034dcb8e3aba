/*
 * Counts down effectDuration after each enable, then stops the particle system and its children
 * and disables a sibling CFX3_Demo_Translate if present.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CFX3_AutoStopLoopedEffect : MonoBehaviour {
	public float effectDuration = 2.5f;
	float d;
	void OnEnable()
	{	
		d = effectDuration;
	}
	void Update () {
		// Once d drops to zero or below it stays there, so the stop runs only once per enable.
		if (d > 0)
		{
			d -= Time.deltaTime;
			if (d <= 0)
			{
				this.GetComponent<ParticleSystem>().Stop(true);
				var demo = this.gameObject.GetComponent<CFX3_Demo_Translate>();
				if (demo != null) demo.enabled = false;
			}
		}
	}
}
