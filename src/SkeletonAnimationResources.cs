/*
 * Holds the resource path for weapon prefabs and the default weapon and armor names for each hero.
 * GetDefaultWeapon and GetDefaultArmor switch on the hero id. Only Viking and Archer have
 * defaults; any other id logs a warning and returns an empty string, so callers have to handle an
 * empty result.
 */
using UnityEngine;

/// <summary>
/// Class to PRE-LOAD any skeleton resource
/// </summary>
public class SkeletonAnimationResources
{
    public const string PathToWeapon = "Equipment/GamePrefabs/Items/";


    /// <summary>
    /// Names of default equipment
    /// </summary>
    public const string DefaultVikingSword = "club_0";
    public const string DefaultArcherBow = "bow_1_1_1";
    public const string DefaultVikingArmor = "skin0";
    public const string DefaultArcherArmor = "skin1";


    public static string GetDefaultWeapon(PlayerInfo.HeroId heroId)
    {
        switch (heroId)
        {
            case PlayerInfo.HeroId.Viking:
                return DefaultVikingSword;

            case PlayerInfo.HeroId.Archer:
                return DefaultArcherBow;

            // The empty result is a value, not an exception, so a lookup for an unhandled hero
            // goes on with nothing but the logged warning.
            default:
                Debug.LogWarning ("GetDefaultWeapon: Wrong Hero Id: " + heroId);
                return string.Empty;
        }
    }

    public static string GetDefaultArmor(PlayerInfo.HeroId heroId)
    {
        switch (heroId)
        {
            case PlayerInfo.HeroId.Viking:
                return DefaultVikingArmor;

            case PlayerInfo.HeroId.Archer:
                return DefaultArcherArmor;

            default:
                Debug.LogWarning ("GetDefaultArmor: Wrong Hero Id: " + heroId);
                return string.Empty;
        }
    }
}
