// Stand-in for the 2D Toolkit text mesh and font data: the text, colour, font, scale and wrap width, and a
// size estimated from the characters (no glyphs: each character is half the font's line height wide).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A font. No glyphs are kept; lineHeight sets the estimated size of the text.</summary>
public class tk2dFontData : Component
{
    public float lineHeight = 50f;
}

public class tk2dTextMesh : MonoBehaviour
{
    string shown = "";
    Color tint = Color.white;
    tk2dFontData fontData;
    Vector3 textScale = Vector3.one;
    public int wordWrapWidth;

    public string text
    {
        get { return shown; }
        set
        {
            shown = value ?? "";
            Commit();
        }
    }

    public Color color
    {
        get { return tint; }
        set { tint = value; }
    }

    /// <summary>A text mesh always has a font: a blank one unless set.</summary>
    public tk2dFontData font
    {
        get { return fontData ?? (fontData = (tk2dFontData)EngineHost.BlankAsset(typeof(tk2dFontData), "font data")); }
        set { fontData = value; }
    }

    public Vector3 scale
    {
        get { return textScale; }
        set
        {
            textScale = value;
            Commit();
        }
    }

    /// <summary>Rebuilds: the Renderer, if any, takes the text's estimated size.</summary>
    public void Commit()
    {
        foreach (Renderer r in gameObject.GetComponents<Renderer>())
        {
            r.localSize = GetEstimatedMeshBoundsForString(shown).size;
        }
    }

    /// <summary>The local box the string would fill: its lines (wrapped at wordWrapWidth when set) times the
    /// character width and line height, times scale.</summary>
    public Bounds GetEstimatedMeshBoundsForString(string str)
    {
        float advance = font.lineHeight / 2f;
        int perLine = wordWrapWidth > 0 ? Mathf.Max(1, (int)(wordWrapWidth / advance)) : int.MaxValue;
        List<int> lines = new List<int>();
        foreach (string line in (str ?? "").Split('\n'))
        {
            int length = 0;
            foreach (string word in line.Split(' '))
            {
                int next = length == 0 ? word.Length : length + 1 + word.Length;
                if (next > perLine && length > 0)
                {
                    lines.Add(length);
                    next = word.Length;
                }
                length = next;
            }
            lines.Add(length);
        }
        int widest = 0;
        foreach (int l in lines)
        {
            widest = Math.Max(widest, l);
        }
        Vector3 size = new Vector3(Mathf.Abs(widest * advance * textScale.x), Mathf.Abs(lines.Count * font.lineHeight * textScale.y), 0f);
        return new Bounds(Vector3.zero, size);
    }

    void Awake()
    {
        Commit();
    }
}
