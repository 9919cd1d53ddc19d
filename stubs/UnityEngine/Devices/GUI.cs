// Stand-in for the engine's immediate-mode GUI (GUI, GUILayout, styles, GUIText): OnGUI runs once a frame and nothing is
// drawn; the texts it shows are kept for the start's `look`, and a button answers true once the start has pressed its label.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter }

    public static class GUI
    {
        static string pressed;
        static string lastLabel;
        static List<string> drawing = new List<string>();
        static List<string> lastLabels = new List<string>();

        public static GUISkin skin { get; private set; } = new GUISkin();
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>The labels and button texts drawn in the last OnGUI pass, in order.</summary>
        public static IReadOnlyList<string> LastLabels
        {
            get { return lastLabels; }
        }

        /// <summary>The start's press: in the next OnGUI pass, the first button with this label answers true ("NAME/LABEL":
        /// the first one drawn after the label NAME).</summary>
        public static void Press(string label)
        {
            pressed = label;
        }

        internal static void Drawn(string text)
        {
            drawing.Add(text);
        }

        internal static void DrawnLabel(string text)
        {
            Drawn(text);
            lastLabel = text;
        }

        internal static bool Clicked(string text)
        {
            Drawn(text);
            if (pressed == null || (text != pressed && lastLabel + "/" + text != pressed))
            {
                return false;
            }
            pressed = null;
            return true;
        }

#pragma warning disable CA2255 // a class library's initializer, on purpose: it hooks the player loop before any frame
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Hook()
        {
            System.Action<List<MonoBehaviour>> pass = EngineHost.GUIPass;
            EngineHost.GUIPass = scripts =>
            {
                drawing = new List<string>();
                lastLabel = null;
                pass(scripts);
                lastLabels = drawing;
                pressed = null;
            };
            EngineHost.Resetting += () =>
            {
                pressed = null;
                drawing = new List<string>();
                lastLabels = new List<string>();
                skin = new GUISkin();
                matrix = Matrix4x4.identity;
            };
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Clicked(text);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUI.DrawnLabel(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUI.DrawnLabel(text);
        }

        /// <summary>Nobody drags it: the value stays.</summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return value;
        }

        /// <summary>Nobody scrolls it: the position stays.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption Height(float height)
        {
            return new GUILayoutOption();
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public class GUIStyleState
    {
        public Color textColor = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
        public TextAnchor alignment;
    }

    public sealed class GUISkin
    {
        public GUIStyle label = new GUIStyle();

        /// <summary>The skin's style of that name; "Label" is the only one the scripts ask for.</summary>
        public GUIStyle GetStyle(string styleName)
        {
            return styleName.ToLowerInvariant() == "label" ? label : null;
        }
    }

    /// <summary>A text shown on the screen; nothing draws it.</summary>
    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public class GUITexture : Behaviour
    {
        public Texture texture;
    }
}
