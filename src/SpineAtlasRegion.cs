/*
 * A property attribute with no settings that marks a field.
 */
using UnityEngine;



public class SpineAtlasRegion : PropertyAttribute
{

	public SpineAtlasRegion()
	{
	}

}
