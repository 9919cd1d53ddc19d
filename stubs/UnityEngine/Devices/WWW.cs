// Stand-in for the engine's downloads (WWW), download cache and asset bundles. file:// URLs read files; http(s) URLs go to
// the game's bundle server, which is not rebuilt: the program's BundleServer/ folder answers them, 404 for a file it lacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>A download; it completes at once (a coroutine yielding it resumes on the next frame).</summary>
    public class WWW : IDisposable
    {
        public readonly string url;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

        public WWW(string url)
        {
            this.url = url;
            string path = null;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = url.Substring("file://".Length);
            }
            else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                string local = new Uri(url).AbsolutePath.TrimStart('/');
                path = Path.Combine(AppContext.BaseDirectory, "BundleServer", local);
                bool found = local.Length > 0 && File.Exists(path);
                responseHeaders["STATUS"] = found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found";
                if (!found)
                {
                    error = "404 Not Found";
                    return;
                }
            }
            if (path == null || !File.Exists(path))
            {
                error = "Couldn't open file " + (path ?? url);
                return;
            }
            bytes = File.ReadAllBytes(path);
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url);
        }

        public bool isDone
        {
            get { return true; }
        }

        public float progress
        {
            get { return 1f; }
        }

        public string text
        {
            get { return bytes == null ? "" : Encoding.UTF8.GetString(bytes); }
        }

        public void Dispose()
        {
            bytes = null;
        }
    }

    public static class Caching
    {
        public static bool ready
        {
            get { return true; }
        }
    }

    /// <summary>A bundle read from a file. The art is not in the project, so each asset it gives is a blank placeholder.</summary>
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        bool unloaded;

        public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
        {
            return new AssetBundle();
        }

        public Object mainAsset
        {
            get { return Load("mainAsset", typeof(GameObject)); }
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
        }

        /// <summary>The same asset each time it is asked for; nothing once the bundle is unloaded.</summary>
        public Object Load(string name, Type type)
        {
            if (unloaded)
            {
                return null;
            }
            if (!loaded.TryGetValue(name, out Object asset) || !type.IsInstanceOfType(asset))
            {
                loaded[name] = asset = EngineHost.BlankAsset(type, name);
            }
            return asset;
        }

        /// <summary>Frees the bundle; the assets it gave stay usable.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
            loaded.Clear();
        }
    }
}
