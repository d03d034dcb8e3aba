/*
 * Drives the Animator's "active" bool. Awake caches the Animator, so SetActive works only after
 * Awake.
 */
using UnityEngine;

public class EnemyBounds : MonoBehaviour 
{
	Animator animator;
	
	void Awake () 
	{
		animator = GetComponent<Animator>();
	}

	public void SetActive(bool active)
	{
		animator.SetBool("active", active);
	}
}
