/*
 * Hides content behind BlockObject until the subclass's CheckRemoveBlockStatus returns true. The
 * check runs every FixedUpdate, and BlockObject stays shown while it returns false.
 */
using UnityEngine;

namespace Tutorial
{
public abstract class ContentBlocker : MonoBehaviourExt 
{
	public GameObject BlockObject;
	public bool IsDeactivate { get; private set; }

    public void Awake()
    {
        CheckProperty(BlockObject, "BlockObject");
        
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
		BlockObject.SetActive(true);
		IsDeactivate = false;
	}

	protected void DeactivateBlock()
	{
		BlockObject.SetActive(false);
		// Deactivating its own object stops FixedUpdate, so the check ends after the block is
		// first removed.
		gameObject.SetActive(false);
		IsDeactivate = true;
	}
}
}
