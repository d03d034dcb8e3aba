using UnityEngine;

/*
 * Component on prefab which has a gameplay information 
 */
public class EquipmentItemGameplaySettings : MonoBehaviourExt
{
    /// <summary>
    /// The sprite of item singl
    /// </summary>
    public Sprite SingleSprite;

    /// <summary>
    /// Material to change a skeleton view
    /// </summary>
    public Material Material;

    /// <summary>
    /// The phase name to select skin and attachment
    /// </summary>
    public string WeaponPhaseName;
}
