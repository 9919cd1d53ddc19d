// Stand-in for the engine's Resources: files under the program's Resources/ folder (copied from src/Resources/). A .json,
// .txt or .xml file is a TextAsset; a blank .ogg sound placeholder is an AudioClip of length 0, a blank .prefab a blank prefab. The art, sound and prefabs are not in the project: a path in a folder that does not ship
// answers with a blank placeholder of the asked type, named after the path; a folder that ships answers only with what it holds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] TextExtensions = { ".json", ".txt", ".xml" };

        /// <summary>Prefabs whose art does not ship but whose make-up the code reads, built by the start for their paths
        /// (a scene's entry sets them); cleared on a fresh start.</summary>
        public static readonly Dictionary<string, Object> Prefabs = new Dictionary<string, Object>();

        static Resources()
        {
            EngineHost.Resetting += Prefabs.Clear;
        }

        public static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        /// <summary>A shipped asset whatever its type, as the engine knows it from the asset's file. Where the folder doesn't
        /// ship, the blank is of the type the caller casts the result to, a blank prefab where it doesn't cast.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Object Load(string path)
        {
            return Load(path, CallerCastType(new StackFrame(1, false)) ?? typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (Prefabs.TryGetValue(path, out Object prefab))
            {
                return prefab;
            }
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return EngineHost.BlankAsset(type == typeof(Object) ? typeof(GameObject) : type, name);
            }
            string file = Directory.GetFiles(dir, name + ".*").FirstOrDefault();
            Object asset = file == null ? null : Asset(file);
            return asset != null && type.IsInstanceOfType(asset) ? asset : null;
        }

        static Object Asset(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (TextExtensions.Contains(Path.GetExtension(file)))
            {
                return new TextAsset { name = name, text = File.ReadAllText(file) };
            }
            switch (Path.GetExtension(file))
            {
                case ".ogg":
                    return EngineHost.BlankAsset(typeof(AudioClip), name);
                case ".prefab":
                    return EngineHost.BlankAsset(typeof(GameObject), name);
                default:
                    return null;
            }
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir))
            {
                return new Object[0];
            }
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).Select(Asset).Where(a => a != null).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        /// <summary>Reads the caller's code right after its call to Load: an `isinst` or `castclass` there names the asked
        /// type. The frame gives the start of the caller's statement, so the call is looked for from there.</summary>
        static Type CallerCastType(StackFrame frame)
        {
            MethodBase method = frame.GetMethod();
            byte[] il = method?.GetMethodBody()?.GetILAsByteArray();
            int at = frame.GetILOffset();
            if (il == null || at < 0)
            {
                return null;
            }
            Type[] generics = method.DeclaringType?.IsGenericType == true ? method.DeclaringType.GetGenericArguments() : null;
            MethodBase load = typeof(Resources).GetMethods().First(m => m.Name == "Load" && !m.IsGenericMethod && m.GetParameters().Length == 1);
            for (int i = at; i + 10 <= il.Length; i++)
            {
                if (il[i] != 0x28 || !Resolves(method.Module, BitConverter.ToInt32(il, i + 1), load))
                {
                    continue;
                }
                int next = i + 5;
                if (il[next] == 0x75 || il[next] == 0x74)
                {
                    return method.Module.ResolveType(BitConverter.ToInt32(il, next + 1), generics, null);
                }
                return null;
            }
            return null;
        }

        static bool Resolves(Module module, int token, MethodBase load)
        {
            try
            {
                return module.ResolveMethod(token) == load;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
