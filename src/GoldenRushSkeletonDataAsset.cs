/*
 * Builds Spine attachments from UIAtlas sprite atlases loaded out of Unity Resources rather than
 * from a Spine atlas. The data asset hands Spine a ResourcesLazyAttachmentLoader rooted at
 * SkeletonResourcesPath. For each region or mesh attachment, the loader finds the skin's
 * SkinSettings prefab, looks the sprite up by file name across that skin's atlases, and converts
 * its pixel rectangle into UVs, offsets and sizes. Skin settings are cached per skin name once
 * found, and atlas pages per atlas, so repeated lookups skip the prefab load and the material
 * search.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Spine;
using UnityEngine;
using Object = UnityEngine.Object;
using Path = System.IO.Path;

public class GoldenRushSkeletonDataAsset : SkeletonDataAsset
{
    /// <summary>
    /// Resources folder holding one sub-folder per skin; it must be non-empty or no loader is
    /// created.
    /// </summary>
    public string SkeletonResourcesPath;

    /// <summary>
    /// Returns false with a null loader when the path is empty, so no attachments can be built;
    /// otherwise the asset's own scale is passed through unchanged.
    /// </summary>
    protected override bool GetAttachmentLoader(bool quiet, out AttachmentLoader attachmentLoader, out float skeletonDataScale)
    {
        attachmentLoader = null;
        skeletonDataScale = scale;

        if (String.IsNullOrEmpty(SkeletonResourcesPath))
        {
            Debug.LogError("SkeletonResourcesPath is empty");
            return false;
        }

        // A new loader, and so a fresh pair of caches, is made on every call.
        attachmentLoader = new ResourcesLazyAttachmentLoader(SkeletonResourcesPath);
        return true;
    }

    public override SkeletonData GetSkeletonData(bool quiet, string skinNameToLoad = null)
    {
       return base.GetSkeletonData(quiet, skinNameToLoad);
    }
}


/// <summary>
/// Resolves attachment paths to atlas sprites lazily, on first request per skin; both caches last
/// as long as this loader instance.
/// </summary>
public class ResourcesLazyAttachmentLoader : AttachmentLoader
{
    private readonly string skeletonResourcesPath;
    private readonly Dictionary<string, SkinSettings> casheSkinSettings = new Dictionary<string, SkinSettings>();
    private readonly Dictionary<UIAtlas, AtlasPage> casheAtlasPage = new Dictionary<UIAtlas, AtlasPage>(); 

    public ResourcesLazyAttachmentLoader(string skeletonResourcesPath)
    {
        this.skeletonResourcesPath = skeletonResourcesPath;
    }

    /// <summary>
    /// Returns null when the skin settings or the sprite cannot be found, with the error already
    /// logged in GetSettings.
    /// </summary>
    public RegionAttachment NewRegionAttachment(Skin skin, string name, string path)
    {
        var settings = GetSettings(skin, path);
        if (settings == null)
            return null;

        RegionAttachment region = new RegionAttachment(name);
        region.RendererObject = settings.RenderObject;
        region.SetUVs(settings.U, settings.V, settings.U2, settings.V2, settings.Rotate);
        region.regionOffsetX = settings.OffsetX;
        region.regionOffsetY = settings.OffsetY;
        region.regionWidth = settings.Width;
        region.regionHeight = settings.Height;
        region.RegionOriginalWidth = settings.OriginalWidth;
        region.RegionOriginalHeight = settings.OriginalHeight;
        return region;
    }

    /// <summary>
    /// Same lookup as for regions, but the sprite rectangle goes into the Region* fields for the
    /// mesh to map its own UVs into.
    /// </summary>
    public MeshAttachment NewMeshAttachment(Skin skin, string name, string path)
    {
        var settings = GetSettings(skin, path);
        if (settings == null)
            return null;

        return new MeshAttachment(name)
                   {
                       RendererObject = settings.RenderObject,
                       RegionU = settings.U,
                       RegionV = settings.V,
                       RegionU2 = settings.U2,
                       RegionV2 = settings.V2,
                       RegionRotate = settings.Rotate,
                       regionOffsetX = settings.OffsetX,
                       regionOffsetY = settings.OffsetY,
                       regionWidth = settings.Width,
                       regionHeight = settings.Height,
                       RegionOriginalWidth = settings.OriginalWidth,
                       RegionOriginalHeight = settings.OriginalHeight
                   };
    }

    /// <summary>
    /// Fills the same fields as the plain mesh; only the attachment type differs.
    /// </summary>
    public SkinnedMeshAttachment NewSkinnedMeshAttachment(Skin skin, string name, string path)
    {
        var settings = GetSettings(skin, path);
        if (settings == null)
            return null;

        return new SkinnedMeshAttachment(name)
               {
                   RendererObject = settings.RenderObject,
                   RegionU = settings.U,
                   RegionV = settings.V,
                   RegionU2 = settings.U2,
                   RegionV2 = settings.V2,
                   RegionRotate = settings.Rotate,
                   regionOffsetX = settings.OffsetX,
                   regionOffsetY = settings.OffsetY,
                   regionWidth = settings.Width,
                   regionHeight = settings.Height,
                   RegionOriginalWidth = settings.OriginalWidth,
                   RegionOriginalHeight = settings.OriginalHeight
               };
    }

    /// <summary>
    /// Bounding boxes carry no texture, so no sprite lookup is done.
    /// </summary>
    public BoundingBoxAttachment NewBoundingBoxAttachment(Skin skin, string name)
    {
        return new BoundingBoxAttachment(name);
    }

    /// <summary>
    /// Only the file name without its extension is matched, so "weapons/sword.png" and "sword" both
    /// find the sprite "sword".
    /// </summary>
    private AttachmentSettings GetSettings(Skin skin, string path)
    {
        SkinSettings skinSettins = GetSkinSettins(skin);
        UIAtlas atlas = null;
        UISpriteData spriteData = null;

        if (skinSettins == null)
            return null;

        string name = Path.GetFileNameWithoutExtension(path);
        // The scan does not stop at a match: if several atlases or entries share the name, the
        // last one scanned supplies both the atlas and the sprite data.
        foreach (var spriteAtlas in skinSettins.Sprites)
        {
            foreach (var spriteDatum in spriteAtlas.spriteList)
            {
                if (spriteDatum.name == name)
                {
                    atlas = spriteAtlas;
                    spriteData = spriteDatum;
                }
            }
        }

        if (spriteData == null)
        {
            Debug.LogError(String.Format("Not found sprite: {0} in skin: {1}", name, skinSettins.Name));
            return null;
        }

        AttachmentSettings settings = GetAttachmentSettings(spriteData, atlas, skinSettins);
        return settings;
    }

    private AttachmentSettings GetAttachmentSettings(UISpriteData spriteData, UIAtlas atlas, SkinSettings skinSettings)
    {
        // Pages are shared per atlas, so all attachments from one atlas render with the same
        // material.
        var page = GetAtlasPage(atlas, skinSettings);
        var atlasRegion = new AtlasRegion() { page = page };

        // UVs are normalised by atlas.texture size, while the page size comes from the sprite
        // material's main texture.
        AttachmentSettings settings = GetAttachmentSettings(spriteData, atlas.texture.width, atlas.texture.height, atlasRegion);
        return settings;
    }

    /// <summary>
    /// A standalone Sprite covers its whole texture: U runs 0 to 1, V from 1 down to 0, with no
    /// padding, so original and trimmed size are both the sprite rect size.
    /// </summary>
    public static AttachmentSettings GetAttachmentSettings(Sprite sprite, AtlasRegion atlasRegion)
    {
        var ret = new AttachmentSettings();

        ret.RenderObject = atlasRegion;
        ret.Name = sprite.name;
        ret.U = 0f;
        ret.U2 = 1f;
        ret.V = 1f;
        ret.V2 = 0;
        ret.Rotate = false;
        ret.OffsetX = 0;
        ret.OffsetY = 0;
        ret.OriginalWidth = ret.Width = sprite.rect.width;
        ret.OriginalHeight = ret.Height = sprite.rect.height;

        return ret;
    }

    /// <summary>
    /// Converts pixel coordinates to UVs. With a 256x256 atlas and a 32x64 sprite at x=64, y=0:
    /// U=0.25, U2=0.375, V=1, V2=0.75. V is 1 minus the fraction, so y counts down from the top
    /// edge.
    /// </summary>
    public static AttachmentSettings GetAttachmentSettings(UISpriteData spriteData, int widthAtlas, int heightAtlas, AtlasRegion atlasRegion)
    {
        var ret = new AttachmentSettings();

        ret.RenderObject = atlasRegion;
        ret.Name = spriteData.name;
        ret.U = spriteData.x / (float)widthAtlas;
        ret.V = 1 - spriteData.y / (float)heightAtlas;

        ret.U2 = ((float)spriteData.x + spriteData.width) / widthAtlas;
        ret.V2 = 1 - (((float)spriteData.y + spriteData.height) / heightAtlas);
        ret.Rotate = false;
        // Left and bottom padding shift the trimmed sprite back into place inside its padded
        // frame.
        ret.OffsetX = spriteData.paddingLeft;
        ret.OffsetY = spriteData.paddingBottom;
        ret.Width = spriteData.width;
        ret.Height = spriteData.height;
        // Original size adds the padding back: a 32-wide sprite with 2 px left and 3 px right
        // padding gives 37.
        ret.OriginalWidth = (spriteData.width +
                                        spriteData.paddingLeft +
                                        spriteData.paddingRight);
        ret.OriginalHeight = (spriteData.height +
                                         spriteData.paddingTop +
                                         spriteData.paddingBottom);
        return ret;
    }

    private SkinSettings GetSkinSettins(Skin skin)
    {
        SkinSettings ret;
        if (casheSkinSettings.TryGetValue(skin.Name, out ret))
            return ret;

        // Expects a prefab named after the skin inside a folder of the same name, e.g. base
        // "Skeletons/Hero" and skin "red" give "Skeletons/Hero/red/red".
        string path = String.Format("{0}/{1}/{1}", skeletonResourcesPath, skin.Name);

        GameObject gameObject = (GameObject)Resources.Load(path);
        // Failures are not cached, so a later request for the same skin tries Resources.Load
        // again.
        if (gameObject == null)
        {
            Debug.Log("SkinSetting object not found");
            return null;
        }
        ret = gameObject.GetComponent<SkinSettings>();

        if (ret == null)
        {
            Debug.LogError(String.Format("Not Found SkinSettings script: {0}. Path: {1}", skin.Name, path));
            return null;
        }

        // Only reached after a cache miss, so Add never meets a duplicate key.
        casheSkinSettings.Add(skin.Name, ret);

        return ret;
    }

    /// <summary>
    /// Built once per atlas; the page is cached even when GetMaterial returns null.
    /// </summary>
    private AtlasPage GetAtlasPage(UIAtlas atlas, SkinSettings skinSettings)
    {
        AtlasPage ret;
        if (casheAtlasPage.TryGetValue(atlas, out ret))
        {
            return ret;
        }
        
        var atlasPage = new AtlasPage();
        atlasPage.rendererObject = GetMaterial(skinSettings, atlas);
        atlasPage.width = atlas.spriteMaterial.mainTexture.width;
        atlasPage.height = atlas.spriteMaterial.mainTexture.height;

        casheAtlasPage.Add(atlas, atlasPage);

        return atlasPage;
    }

    /// <summary>
    /// Picks the first SkinSettings material whose main texture is the same object as the atlas
    /// material's; the atlas material itself is not used. Returns null, with an error logged, when
    /// none matches.
    /// </summary>
    private Material GetMaterial(SkinSettings skinSettings, UIAtlas atlas)
    {
        foreach (var material in skinSettings.Materials)
        {
            if (atlas.spriteMaterial.mainTexture == material.mainTexture)
                return material;
        }
        Debug.LogError(String.Format("Not Found material in skin:{0}. with main texture: {1}", skinSettings.Name,atlas.spriteMaterial.mainTexture.name));
        return null;
    }

    /// <summary>
    /// Carries sprite geometry and UVs between the two GetAttachmentSettings factories and the
    /// attachment builders.
    /// </summary>
    public class AttachmentSettings
    {
        public AtlasRegion RenderObject;
        public float U;
        public float V;
        public float U2;
        public float V2;
        public bool Rotate;
        public float OffsetX;
        public float OffsetY;
        public float Width;
        public float Height;
        public float OriginalWidth;
        public float OriginalHeight;
        public float ScaleX;
        public float ScaleY;
        public string Name;

        public override string ToString()
        {
            string ret = String.Format("Sprite Name:{0}\n", Name);
            ret += String.Format("U:{0}\n", U);
            ret += String.Format("V:{0}\n", V);
            ret += String.Format("U2:{0}\n", U2);
            ret += String.Format("V2:{0}\n", V2);
            ret += String.Format("Rotate:{0}\n", Rotate);
            ret += String.Format("OffsetX:{0}\n", OffsetX);
            ret += String.Format("OffsetY:{0}\n", OffsetY);
            ret += String.Format("Width:{0}\n", Width);
            ret += String.Format("Height:{0}\n", Height);
            ret += String.Format("OriginalWidth:{0}\n", OriginalWidth);
            ret += String.Format("OriginalHeight:{0}\n", OriginalHeight);
            return ret;
        }
    }

}
