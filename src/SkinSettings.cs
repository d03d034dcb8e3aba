using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A component on prefab with a gameplay settings to apply skin
/// </summary>
public class SkinSettings : MonoBehaviourExt
{
    /// <summary>
    /// Atlaces to change the skeleton view
    /// </summary>
    public List<UIAtlas> Sprites;

    /// <summary>
    /// Materials which should be applyed to skeleton to change the view
    /// </summary>
    public List<Material> Materials;

    /// <summary>
    /// The name of skin. Skin name is a bone name in the skeleton
    /// </summary>
    public string Name;
};
