using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is for doing sorting order per sprite.
/// </summary>
public class SpriteObjectZOrderSorting : MonoBehaviour
{
	/// <summary>
	/// Filled once in Start; renderers added later are not sorted.
	/// </summary>
	private List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer>();
	
	// Use this for initialization
	void Start ()
	{
		//Assuming that the sprite childs are in this game object, find them all recursively.
		firdRenderersRecursively(transform);
	}
	
	void firdRenderersRecursively(Transform parent)
	{
		//Find and add the current sprite renderers.
		spriteRenderers.AddRange(parent.GetComponents<SpriteRenderer>());
		
		//Recurse this method over children.
		foreach (Transform subParent in parent)
		{
			firdRenderersRecursively(subParent);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		foreach(SpriteRenderer spriteRenderer in spriteRenderers)
		{
			// All renderers take this object's height, so its sprites sort as one group. Screen y
			// 120 gives -1200, so objects higher on screen draw behind.
			spriteRenderer.sortingOrder = (int) (Camera.main.WorldToScreenPoint(                        transform.position                        ).y *-10);
		}	
	}
}
