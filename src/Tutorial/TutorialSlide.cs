/*
 * Slide whose visibility sets every direct child active or inactive; assigning the current value
 * again does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Tutorial
{

public class TutorialSlide : MonoBehaviourExt 
{
	public List<UILabel> LocalizableLabels;

	private bool visibility;
	public bool Visibility 
	{
		get
		{
			return visibility;
		}
		set
		{
			if(visibility == value)
			{
				return;
			}
			visibility = value;
			UpdateVisibility();
		}

	}

	public void SetStrings(List<string> strings)
	{
		if(LocalizableLabels == null)
		{
			return;
		}
		// Fills labels in order; fewer strings than labels logs a warning and leaves the rest
		// unchanged, while extra strings are ignored.
		for (int i = 0; i < LocalizableLabels.Count; i++)
		{
			if(strings.Count <= i)
			{
				Warning("SetStrings: count of string not equal Localizable Labels");
				break;
			}
			LocalizableLabels[i].text = strings[i];
		}
	}

	protected virtual void Awake()
	{
		foreach (Transform t in transform)
		{
			// Seeds the cached flag from the first child, so the false assignment below really
			// hides children when that child was active; with no children it stays false.
			visibility = t.gameObject.activeSelf;
			break;
			
		}
		Visibility = false;
	}

	protected virtual void UpdateVisibility()
	{
		foreach (Transform t in transform)
		{
			t.gameObject.SetActive(Visibility);
		}
	}
}

}
