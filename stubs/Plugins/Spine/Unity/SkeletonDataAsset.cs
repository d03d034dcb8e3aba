// Stand-in for the Spine runtime's Unity layer: SkeletonDataAsset (no data files are read: its SkeletonData makes what is asked of it by name).
using Spine;
using UnityEngine;

public class SkeletonDataAsset : Object
{
    public float scale = 1f;

    SkeletonData skeletonData;
    AnimationStateData stateData;

    /// <summary>
    /// One SkeletonData per asset, made on the first call with the loader that GetAttachmentLoader
    /// gives; null while it gives none (it logs why). skinNameToLoad makes sure the data holds that skin.
    /// </summary>
    public virtual SkeletonData GetSkeletonData(bool quiet, string skinNameToLoad = null)
    {
        if (skeletonData == null)
        {
            AttachmentLoader attachmentLoader;
            float skeletonDataScale;
            if (!GetAttachmentLoader(quiet, out attachmentLoader, out skeletonDataScale)) return null;
            skeletonData = new SkeletonData(attachmentLoader);
        }
        if (!string.IsNullOrEmpty(skinNameToLoad)) skeletonData.FindSkin(skinNameToLoad);
        return skeletonData;
    }

    /// <summary>Null when there is no skeleton data.</summary>
    public AnimationStateData GetAnimationStateData()
    {
        if (stateData == null)
        {
            var data = GetSkeletonData(false);
            if (data != null) stateData = new AnimationStateData(data);
        }
        return stateData;
    }

    /// <summary>The loader that makes attachments for the skins; the plain asset has none, and a skin then holds none.</summary>
    protected virtual bool GetAttachmentLoader(bool quiet, out AttachmentLoader attachmentLoader, out float skeletonDataScale)
    {
        attachmentLoader = null;
        skeletonDataScale = scale;
        return true;
    }
}
