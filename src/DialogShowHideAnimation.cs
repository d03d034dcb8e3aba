/*
 * Shows and hides a dialog through the Animator bool "shown". The object is activated before
 * showing. onDialogHideAnimationDone, named like an animation event, deactivates it once hidden.
 * Each frame PopupHeight is copied into the clip height of PopupContainer, so changing PopupHeight
 * resizes the clip.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[ExecuteInEditMode]
public class DialogShowHideAnimation : MonoBehaviourExt
{
    public UIPanel PopupContainer;

    public float PopupHeight;

    Animator animator;
    bool isShown = false;

    public void HideForced()
    {
        // Deactivates at once, with no hide animation.
        isShown = false;
        gameObject.SetActive(false);
    }

    public void Show(bool show)
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        if (show) gameObject.SetActive(true);
        // Sets the parameter only on a change, so repeated Show(true) calls do not retrigger it.
        if (isShown != show)
        {
            isShown = show;
            animator.SetBool("shown", show);
        }
    }

	protected virtual void Start ()
    {
	}
	
	protected virtual void Update ()
    {
        if (PopupContainer != null)
        {
            PopupContainer.baseClipRegion = new Vector4(
                PopupContainer.baseClipRegion.x,
                PopupContainer.baseClipRegion.y,
                PopupContainer.baseClipRegion.z,
                PopupHeight);
        }
	}

    void onDialogHideAnimationDone()
    {
        // If Show(true) came during the hide animation, the dialog stays active.
        if (!isShown)
        {
            gameObject.SetActive(false);
        }
    }
}
