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

        /// <summary>Texture coordinates of the four corners as u,v pairs: (u,v) (u,v2) (u2,v2) (u2,v) as SetUVs is given them.</summary>
        public float[] UVs { get; } = new float[8];

        /// <summary>The four corners in the attachment's own space as x,y pairs: left-bottom, left-top, right-top, right-bottom; set by UpdateOffset.</summary>
        public float[] Offset { get; } = new float[8];

        public RegionAttachment(string name) : base(name) { }

        /// <summary>A rotated region lies a quarter turn round in its page, so each corner takes the next corner's coordinates.</summary>
        public void SetUVs(float u, float v, float u2, float v2, bool rotate)
        {
            var corners = new[] { u, v, u, v2, u2, v2, u2, v };
            int shift = rotate ? 2 : 0;
            for (int i = 0; i < 8; i++) UVs[i] = corners[(i + shift) % 8];
        }

        /// <summary>
        /// The visible part of the region, placed inside the untrimmed size (width by height, centred on
        /// the origin), then scaled and rotated by the attachment's own scale and rotation (degrees).
        /// </summary>
        public void UpdateOffset()
        {
            float originalWidth = RegionOriginalWidth != 0f ? RegionOriginalWidth : regionWidth;
            float originalHeight = RegionOriginalHeight != 0f ? RegionOriginalHeight : regionHeight;
            float unitX = originalWidth != 0f ? width / originalWidth : 0f;
            float unitY = originalHeight != 0f ? height / originalHeight : 0f;
            float left = (-width / 2f + regionOffsetX * unitX) * scaleX;
            float bottom = (-height / 2f + regionOffsetY * unitY) * scaleY;
            float right = left + regionWidth * unitX * scaleX;
            float top = bottom + regionHeight * unitY * scaleY;

            double radians = rotation * Math.PI / 180.0;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            var corners = new[] { left, bottom, left, top, right, top, right, bottom };
            for (int i = 0; i < 8; i += 2)
            {
                float x = corners[i], y = corners[i + 1];
                Offset[i] = x * cos - y * sin;
                Offset[i + 1] = x * sin + y * cos;
            }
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

        /// <summary>Texture coordinates of the vertices in the page; set by UpdateUVs.</summary>
        public float[] UVs { get; private set; }

        public MeshAttachment(string name) : base(name) { }

        /// <summary>
        /// Maps regionUVs (0 to 1 across the region) into the region's place in its page. In a
        /// rotated region the region's x runs along the page's v and its y against the page's u.
        /// </summary>
        public void UpdateUVs()
        {
            if (regionUVs == null)
            {
                UVs = null;
                return;
            }
            var uvs = new float[regionUVs.Length];
            float width = RegionU2 - RegionU, height = RegionV2 - RegionV;
            for (int i = 0; i + 1 < uvs.Length; i += 2)
            {
                if (RegionRotate)
                {
                    uvs[i] = RegionU + regionUVs[i + 1] * width;
                    uvs[i + 1] = RegionV + height - regionUVs[i] * height;
                }
                else
                {
                    uvs[i] = RegionU + regionUVs[i] * width;
                    uvs[i + 1] = RegionV + regionUVs[i + 1] * height;
                }
            }
            UVs = uvs;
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
        MeshAttachment NewMeshAttachment(Skin skin, string name, string path);
        SkinnedMeshAttachment NewSkinnedMeshAttachment(Skin skin, string name, string path);
        BoundingBoxAttachment NewBoundingBoxAttachment(Skin skin, string name);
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
