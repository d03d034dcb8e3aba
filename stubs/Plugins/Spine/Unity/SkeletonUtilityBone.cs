// Stand-in for the Spine runtime's Unity layer: SkeletonUtilityBone (holds the name of the bone it stands for; moves nothing).
using UnityEngine;

public class SkeletonUtilityBone : MonoBehaviour
{
    public string boneName;
}
