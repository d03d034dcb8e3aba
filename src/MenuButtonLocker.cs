using UnityEngine;

public class MenuButtonLocker : MonoBehaviour
{
    public GameObject LockedIconObject;
    public UIButton TargetButton;

    protected void Awake()
    {
	// override target button only if target button is not set
	if (!TargetButton)
	{
	   TargetButton = GetComponent<UIButton>();
	}
    }

	/// <summary>
	/// Locking disables the button component and shows the lock icon. Either reference may be
	/// absent.
	/// </summary>
	public void SetLocked(bool locked)
	{
	    if (TargetButton)
	    {
		TargetButton.enabled = !locked;
	    }

	    if (LockedIconObject)
	    {
		LockedIconObject.SetActive(locked);
	    }
	}
}
