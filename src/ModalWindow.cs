/*
 * Base for popups. Show sets IsShow, activates the object and plays the open sound, only warning
 * if the window is already shown; Close clears IsShow and deactivates it.
 */
using UnityEngine;
using CymeVik;

public class ModalWindow<TContext> : MonoBehaviourExt
{
	public bool IsShow { get; private set; }

	public virtual void Show(TContext context)
	{
		if (IsShow)
			Warning("Calling method Show(context) twice, without call Close()!");

		IsShow = true;
		gameObject.SetActive(true);
		AudioManager.Instance.PlayEffect(AudioManager.Instance.UISoundList.OpenPopup);
	}

	public virtual void Close()
	{
		IsShow = false;
		gameObject.SetActive(false);
	}

	protected virtual void Awake()
	{
	}
}
