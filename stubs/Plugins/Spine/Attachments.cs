// Stand-in for the Spine runtime: attachments, AttachmentLoader, AtlasPage and AtlasRegion (hold their region and geometry values; nothing is drawn).
using System;

namespace Spine
{
    public abstract class Attachment
    {
        public string Name { get; }

        protected Attachment(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name));
            Name = name;
        }

        public override string ToString() { return Name; }
    }

    public class RegionAttachment : Attachment
    {
        public object RendererObject { get; set; }
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight;
        public float RegionOriginalWidth { get; set; }
        public float RegionOriginalHeight { get; set; }
        public float scaleX = 1f, scaleY = 1f, rotation, width, height;

        public RegionAttachment(string name) : base(name) { }

        /// <summary>The corners' texture coordinates only serve the drawing, which is not done here.</summary>
        public void SetUVs(float u, float v, float u2, float v2, bool rotate)
        {
        }

        /// <summary>The corners' placement only serves the drawing, which is not done here.</summary>
        public void UpdateOffset()
        {
        }
    }

    public class MeshAttachment : Attachment
    {
        public object RendererObject { get; set; }
        public float RegionU { get; set; }
        public float RegionV { get; set; }
        public float RegionU2 { get; set; }
        public float RegionV2 { get; set; }
        public bool RegionRotate { get; set; }
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight;
        public float RegionOriginalWidth { get; set; }
        public float RegionOriginalHeight { get; set; }
        public string Path { get; set; }
        public float[] vertices;
        public int[] triangles;
        public float[] regionUVs;
        public float r = 1f, g = 1f, b = 1f, a = 1f;
        public int HullLength { get; set; }
        public int[] Edges { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }

        public MeshAttachment(string name) : base(name) { }

        /// <summary>The vertices' texture coordinates only serve the drawing, which is not done here.</summary>
        public void UpdateUVs()
        {
        }
    }

    public class SkinnedMeshAttachment : Attachment
    {
        public object RendererObject { get; set; }
        public float RegionU { get; set; }
        public float RegionV { get; set; }
        public float RegionU2 { get; set; }
        public float RegionV2 { get; set; }
        public bool RegionRotate { get; set; }
        public float regionOffsetX, regionOffsetY, regionWidth, regionHeight;
        public float RegionOriginalWidth { get; set; }
        public float RegionOriginalHeight { get; set; }

        public SkinnedMeshAttachment(string name) : base(name) { }
    }

    public class BoundingBoxAttachment : Attachment
    {
        public BoundingBoxAttachment(string name) : base(name) { }
    }

    /// <summary>Makes the attachments a skin asks for; path names the image in the atlas.</summary>
    public interface AttachmentLoader
    {
        RegionAttachment NewRegionAttachment(Skin skin, string name, string path);
    }

    /// <summary>A texture of an atlas: rendererObject is its material, width and height its size in pixels.</summary>
    public class AtlasPage
    {
        public object rendererObject;
        public int width, height;
    }

    public class AtlasRegion
    {
        public AtlasPage page;
    }
}
