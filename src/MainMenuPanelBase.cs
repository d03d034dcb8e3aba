/*
 * Menu panel base whose shown state is the GameObject's active flag; subclasses override Show and
 * Hide to add behaviour.
 */
using UnityEngine;

public class MainMenuPanelBase : MonoBehaviour
{
    public virtual bool IsShown()
    {
	return gameObject.activeSelf;
    }

    public virtual void Show()
    {
	gameObject.SetActive(true);
    }

    public virtual void Hide()
    {
	gameObject.SetActive(false);
    }
}
