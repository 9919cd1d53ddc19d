// Stand-in for the engine's UI Text: holds the string and colour; its width is measured from the character count, as
// there is no font to lay out.
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize = 14;

        /// <summary>The object's transform as a UI transform (a UI object's transform is one).</summary>
        public RectTransform rectTransform
        {
            get { return RectTransform.Of(gameObject); }
        }

        /// <summary>Width of the longest line, a glyph being half the font size wide on average.</summary>
        public float preferredWidth
        {
            get { return (text ?? "").Split('\n').Max(line => line.Length) * fontSize * 0.5f; }
        }
    }
}
