// Stand-in for the Spine runtime's Unity layer: SkeletonRenderer (builds the Skeleton from its asset; no mesh, no drawing).
using Spine;
using UnityEngine;

public class SkeletonRenderer : MonoBehaviour
{
    public SkeletonDataAsset skeletonDataAsset;
    public string initialSkinName;

    public Skeleton skeleton;

    /// <summary>A fresh skeleton for this component: an instantiated copy does not share the original's.</summary>
    protected virtual void Awake()
    {
        skeleton = null;
        Reset();
    }

    /// <summary>Builds the skeleton again from the asset, in initialSkinName's skin when one is named.</summary>
    public virtual void Reset()
    {
        skeleton = null;
        if (skeletonDataAsset == null)
        {
            Debug.LogError("Missing SkeletonData asset.", this);
            return;
        }
        var data = skeletonDataAsset.GetSkeletonData(false, initialSkinName);
        if (data == null) return;
        skeleton = new Skeleton(data);
        if (!string.IsNullOrEmpty(initialSkinName)) skeleton.SetSkin(initialSkinName);
    }

    /// <summary>Builds the skeleton again in that skin, which stays the initial skin.</summary>
    public void ResetWithSkin(string skinName)
    {
        initialSkinName = skinName;
        Reset();
    }
}
