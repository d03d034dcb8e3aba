// Stand-in for the Unity engine: Resources, reading text assets from Resources/ beside the assemblies; missing art and prefabs come back as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes", ".html", ".htm", ".yaml" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The folder Resources.Load reads: Resources/ beside the assemblies.</summary>
        public static string RootPath { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        /// <summary>A text file under the path gives a TextAsset; any other asset type gets a placeholder, a missing text asset null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            var file = FindFile(path);
            Type type;
            if (file != null && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(TextAsset)))
                type = typeof(TextAsset);
            else if (systemTypeInstance == typeof(TextAsset))
                return null;
            else
                type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            // One asset per path and type, however it is asked for.
            var key = type.FullName + ":" + path;
            if (cache.TryGetValue(key, out var cached) && cached) return cached;
            var result = type == typeof(TextAsset)
                ? new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) }
                : Placeholder(path, type);
            cache[key] = result;
            return result;
        }

        static string FindFile(string path)
        {
            var full = Path.Combine(RootPath, path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            var name = Path.GetFileName(full);
            return textExtensions.Select(e => Path.Combine(dir, name + e)).FirstOrDefault(File.Exists);
        }

        /// <summary>A blank asset of the asked type: a prefab is an object outside the scene, instantiated to use.</summary>
        static Object Placeholder(string path, Type type)
        {
            var name = path.Split('/').Last();
            if (type == typeof(GameObject)) return new GameObject(name, false);
            if (typeof(Component).IsAssignableFrom(type))
            {
                var go = new GameObject(name, false);
                return go.GetComponent(type) ?? go.AddComponent(type);
            }
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest { asset = Load(path, type), isDone = true };
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        public static void UnloadAsset(Object assetToUnload) { }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        internal TextAsset(byte[] data) { this.data = data; }

        public string text { get { return Encoding.UTF8.GetString(data); } }
    }
}
