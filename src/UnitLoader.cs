using UnityEngine;

/// <summary>
/// Resource object for a unit ("Units/Enemies/&lt;id&gt;", "Units/Heroes/&lt;name&gt;/Loader"): it only
/// points at the prefab to instantiate.
/// </summary>
public class UnitLoader : MonoBehaviour
{
    public GameObject UnitPrefab;
}
