/*
 * At setup, tints a tile sprite with a random color from a fixed palette. Each time Animate runs,
 * it steps to the next palette color, wrapping at the end.
 */
using UnityEngine;

public class Rarity_Tile : LandingInteraction
{
	/// <summary>
	/// Index into colors, always kept within 0 to colors.Length - 1.
	/// </summary>
	private int randomColor;
	
	private Color[] colors = new Color[]
	{
		new Color(178/255f, 60/255f, 144/255f, 1f),
		new Color(1f, 216/255f, 249/255f, 1f),
		new Color(70/255f, 51/255f, 76/255f, 1f),
		new Color(214/255f, 147/255f, 50/255f, 1f),
		new Color(82/255f, 133/255f, 221/255f, 1f),
		new Color(139/255f, 85/255f, 159/255f, 1f),
		new Color(1f, 231/255f, 137/255f, 1f),
	};
	
	#region Functions
	protected override void Setup ()
	{
		// Random.Range with int bounds excludes the upper bound, so this yields 0 to 6.
		randomColor = Random.Range(0, colors.Length);
		GetComponent<tk2dSprite>().color = colors[randomColor];
		
		base.Setup();
	}
	
	protected override void HandleOnDownUIItem (tk2dUIItem obj)
	{
		SoundManager.PlaySound("sfx_landing_s2_rarity_06", HostPony);
		
		base.HandleOnDownUIItem(obj);
	}
	
	protected override void Animate ()
	{
		AnimateComplete();
		
		randomColor++;
		if (randomColor >= colors.Length)
		{
			randomColor = 0;
		}
		
		GetComponent<tk2dSprite>().color = colors[randomColor];
	}
	#endregion
}
