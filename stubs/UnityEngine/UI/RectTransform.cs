// Stand-in for the engine's RectTransform, the transform of a UI object: a Transform with a size.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);

        /// <summary>The object's transform, turned into a RectTransform in place (same parent, children and values)
        /// the first time a UI component asks for it.</summary>
        internal static RectTransform Of(GameObject go)
        {
            if (go.transform is RectTransform rect)
            {
                return rect;
            }
            Transform old = go.transform;
            rect = (RectTransform)System.Activator.CreateInstance(typeof(RectTransform), true);
            rect.gameObject = go;
            rect.localPosition = old.localPosition;
            rect.localRotation = old.localRotation;
            rect.localScale = old.localScale;
            rect.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                int index = old.parentTransform.children.IndexOf(old);
                old.parentTransform.children[index] = rect;
            }
            foreach (Transform child in old.children)
            {
                child.parentTransform = rect;
                rect.children.Add(child);
            }
            go.components[0] = rect;
            return rect;
        }
    }
}
