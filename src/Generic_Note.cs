/*
 * Stores a note's color name and tints its sprite to match. Any name other than yellow, pink or
 * blue sets Type but leaves the tint unchanged.
 */
using UnityEngine;

public class Generic_Note : MonoBehaviour
{
	public string Type;

	public void SetType(string type)
	{
		Type = type;

		tk2dSprite sprite = GetComponent<tk2dSprite>();

		switch(type)
		{
			case "yellow":
				sprite.color = new Color(255f / 255f, 223f / 255f, 73f / 255f, 1f);
			break;

			case "pink":
				sprite.color = new Color(255f / 255f, 71f / 255f, 170f / 255f, 1f);
			break;

			case "blue":
				sprite.color = new Color(63f / 255f, 247f / 255f, 231f / 255f, 1f);
			break;
		}
	}
}
