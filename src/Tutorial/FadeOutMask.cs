/*
 * A sprite mask that FadeOutScreen can show and hide. Awake caches the SpriteRenderer, and Start
 * puts the object on layer 11, hides it through Init and registers it with FadeOutScreen.
 * OnDestroy unregisters it only if FadeOutScreen reports IsInitilize. The Visibility setter calls
 * UpdateVisibility only when the value changes.
 */
using UnityEngine;

namespace Tutorial
{
public class FadeOutMask : MonoBehaviourExt
{
	protected SpriteRenderer SpriteRenderer;
    public Mask Type;

    private bool visibility;
	public bool Visibility
	{
		get { return visibility; }
		set
		{
			if (visibility == value)
				return;
			visibility = value;
			UpdateVisibility();
		}
	}

    #region Mono Fucntor

    protected virtual void Awake()
    {
        InitSource();
	}

    protected virtual void Start()
    {
        gameObject.layer = 11;
    	// Start runs only on active objects, so this seeds true and the false set in Init counts
    	// as a change that really hides the mask.
    	visibility = this.gameObject.activeSelf;
    	Init();
    	FadeOutScreen.Instance.Register(this);
    }

    protected virtual void Init()
    {
		Visibility = false;
    }

    protected override void OnDestroy()
    {
        if (FadeOutScreen.IsInitilize)
        {
            FadeOutScreen.Instance.Unregister(this);
        }

        base.OnDestroy();
    }

    #endregion

    protected virtual void UpdateVisibility()
	{
		if (SpriteRenderer != null)
		{
			SpriteRenderer.enabled = Visibility;
		}

		// Deactivating the object also hides it when there is no SpriteRenderer.
		gameObject.SetActive(Visibility);
	}

	protected virtual void InitSource()
	{
		SpriteRenderer = GetComponent<SpriteRenderer>();
	}
}
}
