/*
 * Names the skeleton bones that game code asks for by string: single points on some units, and,
 * for each kind of unit, the bones an arrow may stick in. A name must match a bone on the unit's
 * skeleton; looked up through BoneManager's indexer, an unknown name gives null and logs an error.
 */
using System.Collections.Generic;

namespace UnityBone
{
    /// <summary>
    /// Skeleton bone names the game code refers to: named points of some units, and per unit the
    /// bones an arrow may stick in (CheckBoneForAttachArrow).
    /// </summary>
    public static class BoneTranslator
    {
        public const string GolemRightLightingHorn = "right_horn";
        public const string GolemLeftLightingHorn = "left_horn";
        public const string DeathFx = "death_fx";

        public const string AzmadeaSmokeHole1 = "smoke_hole1";
        public const string AzmadeaSmokeHole2 = "smoke_hole2";
        public const string AzmadeaSmokeHole3 = "smoke_hole3";

        /// <summary>
        /// Readonly fixes only the reference: each list is a separate instance whose entries can
        /// still change, and all nine now hold body and head.
        /// </summary>
        public static readonly List<string> BoneForArrowArcher = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowViking = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowGoblin = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowGolem = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowHorsefly = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowShaman = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowSludge = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowTroll = new List<string> { "body", "head" };
        public static readonly List<string> BoneForArrowYeti = new List<string> { "body", "head" };
    }
}
