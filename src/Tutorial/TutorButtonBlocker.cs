/*
 * Dims and disables a tutorial-gated UIButton, which RequireComponent ensures is present. Every
 * FixedUpdate asks the subclass's CheckRemoveBlockStatus. While it returns false, the
 * ObservedSprites are set to BlockAlpha and the button is disabled. Once it returns true, full
 * alpha and the button are restored, and this component disables itself. Check lets subclasses
 * choose Pre or Post gating.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Tutorial
{
[RequireComponent(typeof(UIButton))]
public abstract class TutorButtonBlocker : MonoBehaviourExt
{
	private UIButton obeservedButton;
	public float BlockAlpha = 0.2f;
	public List<UISprite> ObservedSprites;
	public CheckType Check;

	public enum CheckType
	{
		Pre,
		Post
	}

	public void Awake()
	{
		obeservedButton = GetComponent<UIButton>();
	}

	protected void FixedUpdate()
	{
		if (CheckRemoveBlockStatus())
		{
			DeactivateBlock();
		}
        else
        {
            ActivateBlock();
        }
	}

	// ReSharper disable once VirtualMemberNeverOverriden.Global
	// ReSharper disable once MemberCanBeProtected.Global
	protected abstract bool CheckRemoveBlockStatus();

	private void ActivateBlock()
	{
		foreach (var observedSprite in ObservedSprites)
		{
			// Keeps the RGB and replaces only the alpha, which is 0.2 by default.
			observedSprite.color = new Color(observedSprite.color.r, observedSprite.color.g,
				observedSprite.color.b, BlockAlpha);			
		}
        obeservedButton.enabled = false;
	}

	protected void DeactivateBlock()
	{
        foreach (var observedSprite in ObservedSprites)
        {
            observedSprite.color = new Color(observedSprite.color.r, observedSprite.color.g,
                observedSprite.color.b, 1f);
        }
        obeservedButton.enabled = true;
        // A disabled component gets no FixedUpdate, so the block is never applied again.
        enabled = false;
	}
}
}
