// Stand-in for the engine's object model (UnityEngine.Object): names, deferred destruction, copies of hierarchies,
// objects kept across scene loads, and lookups over the live objects. No renderer is behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        string objectName = "";
        internal bool destroyed;
        static int nextId;
        readonly int instanceId = ++nextId;

        public string name
        {
            get { return this is Component c && c.gameObject != null ? c.gameObject.name : objectName; }
            set
            {
                if (this is Component c && c.gameObject != null)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    objectName = value ?? "";
                }
            }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        /// <summary>A destroyed object compares equal to null, as the engine's objects do.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        /// <summary>Destroys at the end of the frame, or once t seconds of scaled time have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
            {
                return;
            }
            EngineHost.QueueDestroy(obj, t);
        }

        public static void DestroyObject(Object obj, float t = 0f)
        {
            Destroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (obj == null)
            {
                return;
            }
            // allowDestroyingAssets is never read here; Unity refuses, with an error, to destroy
            // an asset unless it is true.
            EngineHost.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keptOnLoad = true;
            }
        }

        public static Object Instantiate(Object original)
        {
            return EngineHost.Copy(original, null, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return EngineHost.Copy(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Copy(original, null, null, null);
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsAssignableFrom(typeof(GameObject)))
                {
                    found.Add(go);
                }
                found.AddRange(go.components.Where(c => type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }
    }

    /// <summary>Assets: loaded or blank, never in a scene.</summary>
    public class TextAsset : Object
    {
        public string text = "";
        /// <summary>
        /// This re-encodes text as UTF-8, so a file that was not UTF-8 or that carried a byte order
        /// mark gives other bytes; Unity returns the file's raw bytes.
        /// </summary>
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
    }

    public class Texture : Object
    {
        /// <summary>
        /// Width and height start at 1 and nothing here sets them; Unity reports the texture's size
        /// in pixels.
        /// </summary>
        public int width = 1;
        public int height = 1;
    }

    public partial class Material : Object
    {
        public Color color = Color.white;
        public Texture mainTexture;
    }

    public class Shader : Object
    {
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Callers write into this array directly; Unity's uv returns a copy, and a new mesh has
        /// none.
        /// </summary>
        public Vector2[] uv = new Vector2[4];
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class HideInInspector : Attribute
    {
    }
}
