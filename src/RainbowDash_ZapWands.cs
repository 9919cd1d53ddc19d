/*
 * Keeps a set of enabled wand names, toggles one per interaction, then plays the looping animation
 * for the combination. A press on an item toggles the wand named after that item. With no item, a
 * random one of Green, Yellow or Blue is toggled.
 */
using UnityEngine;
using System.Collections.Generic;

public class RainbowDash_ZapWands : LandingInteraction
{
	public FateAnimator fate;
	public tk2dUIItem[] items;

	/// <summary>
	/// Holds each name at most once, because Animate adds a name only when it is missing.
	/// </summary>
	List<string> WandsEnabled = new List<string>();

	protected override void AddHandlers()
	{
		foreach(tk2dUIItem i in items)
		{
			i.OnDownUIItem += HandleOnDownUIItem;
		}
	}

	protected override void RemoveHandlers()
	{
		foreach(tk2dUIItem i in items)
		{
			i.OnDownUIItem -= HandleOnDownUIItem;
		}
	}

	protected override void Animate()
	{
		if (interactionItem == null)
		{
			string[] names = { "Green", "Yellow", "Blue" };
			int name = Random.Range(0, names.Length);
			if (WandsEnabled.Contains(names[name]))
				WandsEnabled.Remove(names[name]);
			else
				WandsEnabled.Add(names[name]);
		}
		else
		{
			if (WandsEnabled.Contains(interactionItem.name))
				WandsEnabled.Remove(interactionItem.name);
			else
				WandsEnabled.Add(interactionItem.name);
		}

		UpdateWands();

		AnimateComplete();
	}

	/// <summary>
	/// Exactly one branch matches each of the eight on/off mixes, so one animation plays. No wands
	/// gives None with no sound, one wand plays 03_1, two play 03_2 and all three play 03_3.
	/// </summary>
	private void UpdateWands()
	{
		bool green = WandsEnabled.Contains("Green");
		bool yellow = WandsEnabled.Contains("Yellow");
		bool blue = WandsEnabled.Contains ("Blue");


		if (!green && !yellow && !blue)
		{
			fate.Play ("None", FateLoopType.Loop);
		}

		if (green && !yellow && !blue)
		{
			SoundManager.PlaySound ("sfx_landing_s2_rainbowdash_03_1", HostPony);
			fate.Play ("Green", FateLoopType.Loop);
		}
		if (!green)
		{
			if (yellow && !blue)
			{
				SoundManager.PlaySound ("sfx_landing_s2_rainbowdash_03_1", HostPony);
				fate.Play ("Yellow", FateLoopType.Loop);
			}
			if (!yellow && blue)
			{
				SoundManager.PlaySound ("sfx_landing_s2_rainbowdash_03_1", HostPony);
				fate.Play ("Blue", FateLoopType.Loop);
			}
		}

		if (green)
		{
			if (yellow && !blue)
			{
				SoundManager.PlaySound ("sfx_landing_s2_rainbowdash_03_2", HostPony);
				fate.Play ("YellowGreen", FateLoopType.Loop);
			}
			if (!yellow && blue)
			{
				SoundManager.PlaySound ("sfx_landing_s2_rainbowdash_03_2", HostPony);
				fate.Play ("BlueGreen", FateLoopType.Loop);
			}
		}
		if (!green)
		{
			if (yellow)
				if (blue)
				{
					SoundManager.PlaySound ("sfx_landing_s2_rainbowdash_03_2", HostPony);
					fate.Play ("YellowBlue", FateLoopType.Loop);
				}
		}

		if (green)
		{
			if (yellow)
				if (blue)
				{
					SoundManager.PlaySound ("sfx_landing_s2_rainbowdash_03_3", HostPony);
					// Example: with Green and Yellow on, toggling Blue adds it and lands here.
					fate.Play ("YellowBlueGreen", FateLoopType.Loop);
				}
		}

	}
}
