// Stand-in for the engine's player loop, the part that a host program drives: the scene list and scene loading,
// the scripts' messages in the engine's order, frames of simulated time, deferred destruction, copies of
// hierarchies, and the placeholders that stand in for what the missing scenes and art would have held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>A scene: its name and the code that builds its root objects.</summary>
        public sealed class Scene
        {
            public readonly string name;
            public readonly Action build;

            public Scene(string name, Action build)
            {
                this.name = name;
                this.build = build;
            }
        }

        public const float FrameTime = 1f / 60f;
        const int MaxPlaceholderDepth = 4;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static List<Scene> scenes = new List<Scene>();
        static string pendingScene;
        static bool pendingAdditive;
        static bool inFrame;

        /// <summary>Every exception a script threw; the loop logs it and goes on, as the engine does.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Runs before each frame's scripts (the start feeds input here).</summary>
        public static event Action BeforeFrame;
        /// <summary>Set once Application.Quit has run.</summary>
        public static bool QuitRequested { get; internal set; }

        public static IReadOnlyList<Scene> Scenes
        {
            get { return scenes; }
        }

        public static int LoadedLevel { get; private set; } = -1;

        public static string LoadedLevelName { get; private set; } = "";

        /// <summary>Names of every scene loaded so far, additive ones included, in order.</summary>
        public static readonly List<string> LoadedScenes = new List<string>();

        /// <summary>The scenes loaded since the last load that was not additive, that one first.</summary>
        public static readonly List<string> OpenScenes = new List<string>();

        /// <summary>Forgets every object, the time and the saved state read so far: a fresh start of the program.</summary>
        public static void Reset(IEnumerable<Scene> sceneList, string dataPath)
        {
            foreach (GameObject root in roots.ToArray())
            {
                DestroyNow(root, false);
            }
            roots.Clear();
            destroyQueue.Clear();
            Errors.Clear();
            LoadedScenes.Clear();
            OpenScenes.Clear();
            scenes = sceneList.ToList();
            pendingScene = null;
            inFrame = false;
            QuitRequested = false;
            LoadedLevel = -1;
            LoadedLevelName = "";
            BeforeFrame = null;
            Time.Reset();
            Application.persistentDataPath = dataPath;
            System.IO.Directory.CreateDirectory(dataPath);
            PlayerPrefs.Load();
            Resetting?.Invoke();
        }

        /// <summary>Lets the plug-in stand-ins clear their own state on a fresh start.</summary>
        public static event Action Resetting;

        internal static void RegisterRoot(GameObject go)
        {
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void UnregisterRoot(GameObject go)
        {
            roots.Remove(go);
        }

        public static IEnumerable<GameObject> Roots()
        {
            return roots.Where(r => !r.destroyed).ToList();
        }

        /// <summary>Every object in the scenes, parents before children.</summary>
        public static IEnumerable<GameObject> LiveObjects()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in Roots())
            {
                AddTree(root, all);
            }
            return all;
        }

        static void AddTree(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (Transform child in go.transform.children.ToArray())
            {
                AddTree(child.gameObject, all);
            }
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            AddTree(go, all);
            return all;
        }

        // ---- scenes ----

        /// <summary>Makes one of a scene's root objects, inactive, holding the given components. The scene would have held
        /// its children and their parts, so it is a placeholder; the caller sets what it needs, then calls Activate.</summary>
        public static GameObject SceneObject(string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.activeSelfFlag = false;
            go.placeholder = true;
            foreach (Type t in components)
            {
                go.AddComponentInternal(t);
            }
            return go;
        }

        /// <summary>Marks a scene object whose children and parts the code makes itself: it is no placeholder.</summary>
        public static GameObject NotPlaceholder(GameObject go)
        {
            go.placeholder = false;
            return go;
        }

        /// <summary>Leaves the named serialized fields of a scene script empty, as the scene had them.</summary>
        public static void LeaveEmpty(MonoBehaviour mb, params string[] fields)
        {
            mb.leftEmpty.UnionWith(fields);
        }

        /// <summary>Makes a child of a scene object, inactive until its root activates, holding the given components.</summary>
        public static GameObject SceneChild(GameObject parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, true);
            go.placeholder = true;
            foreach (Type t in components)
            {
                go.AddComponentInternal(t);
            }
            go.transform.SetParent(parent.transform, false);
            go.asset = false;
            return go;
        }

        /// <summary>Activates scene objects made by SceneObject, in the order given.</summary>
        public static void Activate(params GameObject[] objects)
        {
            foreach (GameObject go in objects)
            {
                go.SetActive(true);
            }
        }

        internal static void LoadLevel(string name, bool additive)
        {
            if (scenes.All(s => s.name != name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not in the scene list");
                return;
            }
            pendingScene = name;
            pendingAdditive = additive;
            // Inside Step, the load waits for the end of the frame, after the frame's
            // destructions, and only the last request made in that frame is built. A call made
            // between frames, where the engine has no counterpart, loads the scene at once.
            if (!inFrame)
            {
                LoadPending();
            }
        }

        static void LoadPending()
        {
            string name = pendingScene;
            pendingScene = null;
            Scene scene = scenes.First(s => s.name == name);
            if (!pendingAdditive)
            {
                foreach (GameObject root in Roots().Where(r => !r.keptOnLoad))
                {
                    DestroyNow(root);
                }
                LoadedLevel = scenes.IndexOf(scene);
                LoadedLevelName = name;
                OpenScenes.Clear();
            }
            LoadedScenes.Add(name);
            OpenScenes.Add(name);
            Console.WriteLine("scene: " + name);
            scene.build();
            foreach (GameObject go in LiveObjects())
            {
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>())
                {
                    if (go.activeInHierarchy && mb.enabled && !mb.destroyed)
                    {
                        Call(mb, "OnLevelWasLoaded", LoadedLevel);
                    }
                }
            }
        }

        // ---- the loop ----

        /// <summary>Runs one frame: Start for new scripts, Update, coroutines, LateUpdate, OnGUI, end-of-frame work,
        /// then the frame's destructions and a requested scene load.</summary>
        public static void Step()
        {
            inFrame = true;
            Time.Advance();
            BeforeFrame?.Invoke();
            Physics2D.Step();
            List<MonoBehaviour> scripts = ActiveScripts();
            foreach (MonoBehaviour mb in scripts)
            {
                RunStart(mb);
            }
            foreach (MonoBehaviour mb in ActiveScripts())
            {
                RunStart(mb);
                if (mb.isActiveAndEnabled && !mb.destroyed)
                {
                    Call(mb, "Update");
                }
            }
            foreach (MonoBehaviour mb in ActiveScripts())
            {
                foreach (Coroutine c in mb.coroutines.ToArray())
                {
                    if (c.Ready && mb.gameObject.activeInHierarchy && !mb.destroyed)
                    {
                        c.Step();
                    }
                }
            }
            foreach (MonoBehaviour mb in ActiveScripts())
            {
                if (mb.isActiveAndEnabled && mb.started && !mb.destroyed)
                {
                    Call(mb, "LateUpdate");
                }
            }
            GUIPass?.Invoke(ActiveScripts().Where(mb => mb.started && FindMethod(mb.GetType(), "OnGUI") != null).ToList());
            foreach (MonoBehaviour mb in ActiveScripts())
            {
                foreach (Coroutine c in mb.coroutines.ToArray())
                {
                    if (c.atEndOfFrame && !c.done && !mb.destroyed)
                    {
                        c.Step();
                    }
                }
            }
            RunDestroyQueue();
            Input.EndFrame();
            inFrame = false;
            if (pendingScene != null)
            {
                LoadPending();
            }
        }

        /// <summary>Runs frames for the given seconds of simulated (unscaled) time.</summary>
        public static void Run(float seconds)
        {
            // Unlike the engine, whose frame length depends on the machine, this counts whole
            // frames of the fixed FrameTime: Run(0.5f) gives RoundToInt(0.5 / (1/60)) = 30 calls
            // to Step, and the loop stops early once QuitRequested is set.
            int frames = Mathf.RoundToInt(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Step();
            }
        }

        /// <summary>The GUI stand-in's pass over the scripts that have OnGUI.</summary>
        internal static Action<List<MonoBehaviour>> GUIPass = list =>
        {
            foreach (MonoBehaviour mb in list)
            {
                Call(mb, "OnGUI");
            }
        };

        static List<MonoBehaviour> ActiveScripts()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        list.Add(mb);
                    }
                }
            }
            return list;
        }

        static void RunStart(MonoBehaviour mb)
        {
            if (!mb.started && mb.awoken && mb.isActiveAndEnabled && !mb.destroyed)
            {
                mb.started = true;
                Call(mb, "Start");
            }
        }

        /// <summary>Calls a script's message by name if it has one; an IEnumerator message runs as a coroutine.</summary>
        public static void Call(MonoBehaviour mb, string message, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (result is IEnumerator routine)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                        .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        // ---- activation ----

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
            {
                Activated(go);
            }
            else if (!now && wasActive)
            {
                Deactivated(go);
            }
        }

        static void Activated(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Wake(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Activated(child.gameObject);
                }
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                FillPlaceholders(mb);
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy && !mb.destroyed)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivated(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivated(child.gameObject);
                }
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    mb.StopAllCoroutines();
                }
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
            {
                if (mb.enabled)
                {
                    Wake(mb);
                }
                else
                {
                    Disable(mb);
                }
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Wake(mb);
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float t)
        {
            destroyQueue.Add((obj, Time.time + t));
        }

        static void RunDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (entry.time <= Time.time + 1e-5f)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.obj);
                }
            }
        }

        internal static void DestroyNow(Object obj, bool callScripts = true)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (callScripts && go.activeInHierarchy)
                {
                    Deactivated(go);
                }
                foreach (GameObject part in Tree(go).Reverse())
                {
                    foreach (Component c in part.components.ToArray())
                    {
                        if (callScripts && c is MonoBehaviour mb && mb.awoken)
                        {
                            Call(mb, "OnDestroy");
                        }
                        c.destroyed = true;
                        if (c is MonoBehaviour done)
                        {
                            done.coroutines.Clear();
                        }
                    }
                    part.destroyed = true;
                }
                Transform parent = go.transform.parent;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                roots.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject, callScripts);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (callScripts)
                    {
                        Disable(mb);
                        if (mb.awoken)
                        {
                            Call(mb, "OnDestroy");
                        }
                    }
                    mb.coroutines.Clear();
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        // ---- copies ----

        internal static Object Copy(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is GameObject go)
            {
                return CopyTree(go, position, rotation);
            }
            if (original is Component c)
            {
                GameObject copy = CopyTree(c.gameObject, position, rotation);
                int index = c.gameObject.components.IndexOf(c);
                return copy.components[index];
            }
            Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
            foreach (FieldInfo f in Fields(original.GetType()))
            {
                f.SetValue(asset, f.GetValue(original));
            }
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CopyTree(GameObject original, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyObject(original, map);
            copy.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Behaviour b)
                {
                    ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
                }
                if (pair.Key is Component from && !(from is Transform))
                {
                    foreach (FieldInfo f in Fields(from.GetType()))
                    {
                        f.SetValue(pair.Value, Remap(f.GetValue(from), map));
                    }
                }
            }
            if (position.HasValue)
            {
                copy.transform.localPosition = position.Value;
            }
            if (rotation.HasValue)
            {
                copy.transform.localRotation = rotation.Value;
            }
            copy.asset = false;
            RegisterRoot(copy);
            ActiveChanged(copy, false);
            return copy;
        }

        static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, true);
            copy.activeSelfFlag = original.activeSelfFlag;
            copy.placeholder = original.placeholder;
            copy.placeholderDepth = original.placeholderDepth;
            copy.artName = original.artName;
            copy.layer = original.layer;
            copy.tag = original.tag;
            map[original] = copy;
            Transform ot = original.transform;
            Transform ct = copy.transform;
            ct.localPosition = ot.localPosition;
            ct.localRotation = ot.localRotation;
            ct.localScale = ot.localScale;
            map[ot] = ct;
            foreach (Component c in original.components.Skip(1))
            {
                map[c] = copy.AddComponentInternal(c.GetType());
            }
            foreach (Transform child in ot.children)
            {
                GameObject childCopy = CopyObject(child.gameObject, map);
                childCopy.transform.parentTransform = ct;
                ct.children.Add(childCopy.transform);
            }
            return copy;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(Remap(item, map));
                }
                return copy;
            }
            // Any other value goes over unchanged. A reference to a serializable class, or to a
            // Dictionary, is therefore shared by the original and the copy. The engine instead
            // gives the copy its own instance of a serializable class and does not copy a
            // Dictionary at all.
            return value;
        }

        /// <summary>The state a copy takes: the serialized (public) fields of the game's scripts, every field of the
        /// stand-ins' own components (engine bookkeeping aside).</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                bool stub = t.Assembly == typeof(EngineHost).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // For the game's own scripts, only public fields without NonSerialized are
                    // copied. A private field marked SerializeField, which the engine copies on
                    // Instantiate, keeps its initializer value in the copy here. Readonly fields
                    // and delegate fields are skipped for every type.
                    if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && (stub || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute)))))
                    {
                        yield return f;
                    }
                }
            }
        }

        // ---- placeholders ----

        internal static GameObject MakePlaceholderChild(Transform parent, string name, Type component)
        {
            GameObject go = new GameObject(name, true);
            go.placeholder = true;
            go.placeholderDepth = parent.gameObject.placeholderDepth + 1;
            if (component != null && component != typeof(Transform))
            {
                go.AddComponentInternal(component);
            }
            go.transform.SetParent(parent, false);
            go.asset = false;
            return go;
        }

        /// <summary>A blank prefab or other asset, outside every scene: what the missing art would have been.</summary>
        public static Object BlankAsset(Type type, string name)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name, true);
                go.placeholder = true;
                go.artName = name;
                Component c = type == typeof(GameObject) ? null : go.GetComponent(type) ?? go.AddComponentInternal(type);
                return c == null ? go : c;
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>Fills a scene script's serialized fields that are still null, as the serializer and the scene would have.</summary>
        static void FillPlaceholders(MonoBehaviour mb)
        {
            GameObject go = mb.gameObject;
            if (!go.placeholder || mb.GetType().Assembly == typeof(EngineHost).Assembly)
            {
                return;
            }
            for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(HideInInspector)) || f.GetValue(mb) != null
                        || mb.leftEmpty.Contains(f.Name))
                    {
                        continue;
                    }
                    object value = Blank(f.FieldType, f.Name, mb);
                    if (value != null)
                    {
                        f.SetValue(mb, value);
                    }
                }
            }
        }

        static object Blank(Type type, string name, MonoBehaviour owner)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            // Unlike the engine, whose serializer leaves an unassigned object reference null, this
            // makes something up. A field whose name contains "prefab" gets a blank asset outside
            // every scene. Any other field gets a new placeholder child one level deeper under the
            // owner. This stops at placeholderDepth 4, and for the owner's own type or an abstract
            // type, where the field stays null.
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type == owner.GetType() || type.IsAbstract || owner.gameObject.placeholderDepth >= MaxPlaceholderDepth)
                {
                    return null;
                }
                if (name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return BlankAsset(type, name);
                }
                GameObject child = MakePlaceholderChild(owner.transform, name, type == typeof(GameObject) ? null : type);
                return type == typeof(GameObject) ? child : (object)child.GetComponent(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                return BlankAsset(type, name);
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute)) && type.Assembly == owner.GetType().Assembly && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }
    }
}
