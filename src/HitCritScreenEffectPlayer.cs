/*
 * Screen-space crit flash. It records the main camera position and its own local position at
 * Initialize, then each frame moves by as much as the camera has moved. It ends when its animation
 * finishes.
 */
using UnityEngine;

public class HitCritScreenEffectPlayer : EffectPlayerBase
{
	private Vector3 initialCameraPosition = Vector3.zero;
	private Vector3 initialSpritePosition = Vector3.zero;

	protected override void InitializeInternal (EffectParamsBase prms)
	{
		initialCameraPosition = Camera.main.transform.position;
		initialSpritePosition = transform.localPosition;
	}

	void Update()
	{
		// Example: the camera moving by (2, 0, 0) since Initialize shifts the sprite by (2, 0, 0)
		// from its start.
		transform.localPosition = initialSpritePosition + (Camera.main.transform.position-initialCameraPosition);
	}
	
	void onAnimationFinished()
	{
		onEffectDone();
	}
}
