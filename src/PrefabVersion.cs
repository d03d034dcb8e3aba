/*
 * Stores a version string on a prefab, set in the inspector.
 */
using UnityEngine;

public class PrefabVersion : MonoBehaviour 
{
    public string version;	
}
