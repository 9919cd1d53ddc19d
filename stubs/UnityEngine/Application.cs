// Stand-in for the engine's Application: the Android player's platform, the data folder the start sets, scene loading
// from the start's scene list, and quitting.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor, WindowsEditor, Android }

    public static partial class Application
    {
        /// <summary>What the game was built for; nothing changes it.</summary>
        public static RuntimePlatform platform
        {
            // This is always Android, whatever the host; Unity reports the platform it actually
            // runs on.
            get { return RuntimePlatform.Android; }
        }

        public static string persistentDataPath { get; internal set; } = "data";

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public static string streamingAssetsPath
        {
            get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>
        /// This value is only stored; Unity's player paces its frames to it.
        /// </summary>
        public static int targetFrameRate { get; set; }

        public static int loadedLevel
        {
            get { return EngineHost.LoadedLevel; }
        }

        public static string loadedLevelName
        {
            get { return EngineHost.LoadedLevelName; }
        }

        public static int levelCount
        {
            get { return EngineHost.Scenes.Count; }
        }

        public static bool CanStreamedLevelBeLoaded(string name)
        {
            return EngineHost.Scenes.Any(s => s.name == name);
        }

        public static bool CanStreamedLevelBeLoaded(int index)
        {
            return index >= 0 && index < EngineHost.Scenes.Count;
        }

        public static void LoadLevel(string name)
        {
            EngineHost.LoadLevel(name, false);
        }

        public static void LoadLevel(int index)
        {
            EngineHost.LoadLevel(EngineHost.Scenes[index].name, false);
        }

        public static void LoadLevelAdditive(string name)
        {
            EngineHost.LoadLevel(name, true);
        }

        public static void OpenURL(string url)
        {
            // This only prints the link; Unity opens it in the device's browser.
            Console.WriteLine("open url: " + url);
        }

        /// <summary>Sends OnApplicationQuit to the scripts, saves PlayerPrefs, and asks the start to stop.</summary>
        public static void Quit()
        {
            if (EngineHost.QuitRequested)
            {
                return;
            }
            EngineHost.QuitRequested = true;
            foreach (GameObject go in EngineHost.LiveObjects().Where(g => g.activeInHierarchy).ToList())
            {
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    EngineHost.Call(mb, "OnApplicationQuit");
                }
            }
            PlayerPrefs.Save();
        }
    }
}
