/*
 * Localises a tk2dTextMesh label through SaveManager. For languages other than "en", it can
 * instead show the string in a linked UI Text and hide this renderer, and each frame it copies the
 * mesh colour onto that Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string stringID;
    public string fontID;
    public UnityEngine.UI.Text linkedText;
    public bool linkedAtStart;

    private void Start()
    {
        if (SaveManager.LANGUAGE != "en")
        {
            if ((linkedText != null) && (linkedAtStart == true))
            {
                // The upper-cased string goes to the UI Text while this object's renderer is
                // hidden. The return skips the mesh localisation below.
                renderer.enabled = false;
                linkedText.text = SaveManager.GetLocalizedString("data", stringID).ToUpper();
                linkedText.gameObject.SetActive(true);
                return;
            }
            else UpdateColor();
        }

        // This step also runs for "en". It fills the mesh only when no linked Text is assigned, so
        // a Text linked but not at start leaves the mesh as it is.
        if ((linkedText == null) && (gameObject.GetComponent<tk2dTextMesh>()))
        {
            tk2dTextMesh target = gameObject.GetComponent<tk2dTextMesh>();
            SaveManager.SetLocalizedString("data", stringID, target);
        }
    }

    private void Update()
    {
        UpdateColor();
    }

    private void UpdateColor()
    {
        if ((linkedText != null) && (gameObject.GetComponent<tk2dTextMesh>()))
        {
            tk2dTextMesh textmesh = gameObject.GetComponent<tk2dTextMesh>();
            if (linkedText.color != textmesh.color)
            {
                linkedText.color = textmesh.color;
            }
        }
    }

    /// <summary>
    /// Hides only the linked UI Text and leaves this object's renderer as it is.
    /// </summary>
    public void ResetLocalization()
    {
        if (linkedText != null) linkedText.gameObject.SetActive(false);
    }
}
