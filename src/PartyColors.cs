using UnityEngine;

/// <summary>
/// Sprites tinted together with one colour.
/// </summary>
[System.Serializable]
public class PartyColors
{
	public tk2dSprite[] groupObjects;
	public Color groupColor;
}
