/*
 * Empty base component whose virtual Awake lets holders override their startup work.
 */
using UnityEngine;

public class BaseEffectsHolder : MonoBehaviour {
	protected virtual void Awake()
	{
	}
}
