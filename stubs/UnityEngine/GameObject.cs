// Stand-in for the engine's GameObject: a named holder of components in the transform hierarchy, active or not.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool keptOnLoad;
        /// <summary>Stands for something a scene or the art would have held: missing children and components are made blank on demand.</summary>
        internal bool placeholder;
        /// <summary>A prefab or other asset: outside every scene, so none of its scripts run until it is copied.</summary>
        internal bool asset;
        internal int placeholderDepth;
        /// <summary>For a blank prefab and its copies: the name of the missing art it stands for.</summary>
        internal string artName;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            AddComponentInternal(typeof(Transform));
            EngineHost.RegisterRoot(this);
        }

        internal GameObject(string name, bool asAsset)
        {
            this.name = name;
            asset = asAsset;
            AddComponentInternal(typeof(Transform));
            if (!asAsset)
            {
                EngineHost.RegisterRoot(this);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfFlag)
                {
                    return false;
                }
                Transform p = transform.parent;
                return p == null ? !IsAssetRoot : p.gameObject.activeInHierarchy;
            }
        }

        internal bool IsAssetRoot
        {
            get { return transform.root.gameObject.asset; }
        }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            EngineHost.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentInternal(type);
            EngineHost.ComponentAdded(c);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            // On a placeholder object, a missing concrete component type is added through
            // AddComponent, so its scripts wake, and is then returned. The engine returns null
            // here. GetComponents and GetComponentsInChildren add nothing.
            if (placeholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(this, found, includeInactive);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.IsAssetRoot)
            {
                return;
            }
            found.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray())
            {
                Collect(child.gameObject, found, includeInactive);
            }
        }

        /// <summary>Finds an active object by name, or by a path of names ("Parent/Child"; from a root when it starts
        /// with "/").</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (go.activeInHierarchy && go.name == parts[parts.Length - 1] && EndsWith(go.transform, parts, name.StartsWith("/")))
                {
                    return go;
                }
            }
            return null;
        }

        static bool EndsWith(Transform t, string[] parts, bool fromRoot)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.gameObject.name != parts[i])
                {
                    return false;
                }
            }
            return !fromRoot || t == null;
        }

        /// <summary>Calls the named method on every script of this object, by reflection, as the engine's messages do.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed)
                {
                    continue;
                }
                MethodInfo m = EngineHost.FindMethod(c.GetType(), methodName);
                if (m == null)
                {
                    continue;
                }
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object result = m.Invoke(c, ps.Length == 0 ? null : new[] { value });
                if (result is System.Collections.IEnumerator routine)
                {
                    ((MonoBehaviour)c).StartCoroutine(routine);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }
    }
}
