using UnityEngine;

/// <summary>
/// Skeleton animation controller for shaman
/// </summary>
public class ShamanSkeletonAnimation : BaseCharacterSkeletonAnimation 
{
}
