/*
 * Turns the pages of a book through a five-step cycle of cutie-mark symbols, page tints and glow
 * tints. Before each turn, Animate sets the visible front and the revealed back page from
 * currentmark. AnimateComplete then shows the revealed content as the new front, rewinds "Turn" to
 * its first frame and advances currentmark, wrapping from 4 back to 0. SetPage finds the tinted
 * sprites by child name on every call. ClearPage drops the forced symbol sprites before each
 * repaint.
 */
using UnityEngine;

public class TwilightSparkle_BigBook : LandingFateInteraction
{
	/// <summary>
	/// Sprite names for the symbol layers; SetPage indexes this with its mark argument, which
	/// reaches 0 to 5.
	/// </summary>
	private string[] marks = new string[]
	{
		"bigbook-pc_cutie_mark-0001",
		"bigbook-pc_cutie_mark-0002",
		"bigbook-pc_cutie_mark-0003",
		"bigbook-pc_cutie_mark-0004",
		"bigbook-pc_cutie_mark-0005",
		"bigbook-pc_cutie_mark-0006",
	};
	
	private Color[] pageColors = new Color[]
	{
		new Color(88/255f, 69/255f, 43/255f, 1f),
		new Color(26/255f, 18/255f, 73/255f, 1f),
		new Color(219/255f, 111/255f, 160/255f, 1f),
		new Color(103/255f, 60/255f, 124/255f, 1f),
		new Color(125/255f, 106/255f, 201/255f, 1f),
		new Color(103/255f, 222/255f, 1f, 1f),
	};
	
	/// <summary>
	/// There are only five glow colors, so SetPage's glowColor argument must stay within 0 to 4,
	/// while mark and pageColor reach 5.
	/// </summary>
	private Color[] glowColors = new Color[]
	{
		new Color(1f, 253/255f, 102/255f, 1f),
		new Color(62/255f, 234/255f, 1f, 1f),
		new Color(1f, 153/255f, 1f, 1f),
		new Color(.4f, .4f, 1f, 1f),
		new Color(169/255f, 253/255f, 112/255f, 1f),
	};
	
	/// <summary>
	/// Current step of the five-step cycle, 0 to 4; advanced only in AnimateComplete.
	/// </summary>
	private int currentmark;

	#region Functions
	protected override void Setup ()
	{
		FateAnimator fate = GetComponent<FateAnimator>();
		fate.SetSequence("Turn", 0, true);
		
		// The initial front matches step 0's front, so the first turn starts from what is already
		// shown.
		SetPage("Front", 0, 0, 0);
		
		base.Setup();
	}
	
	private void SetPage (string type, int mark, int pageColor, int glowColor)
	{
		FateAnimator fate = GetComponent<FateAnimator>();
		
		// These lookups depend on exact child names. Find returns null for a missing child, and
		// calling GetComponent on that null would throw.
		FateSprite overL = fate.transform.Find("10-Persistant Over L - TINT").GetComponent<FateSprite>();
		FateSprite overR = fate.transform.Find("2-Over R - TINT").GetComponent<FateSprite>();
		
		FateSprite underL = fate.transform.Find("5-Under L - TINT").GetComponent<FateSprite>();
		FateSprite underR = fate.transform.Find("9-Persistant Under R - TINT").GetComponent<FateSprite>();
		
		FateSprite glow = fate.transform.Find("0-Glow - TINT").GetComponent<FateSprite>();
		
		// Front and Back set the glow plus both halves. The Left and Right cases tint one half
		// only, so a spread can show two different marks. Glow changes only the glow color.
		switch (type)
		{
			case "Front":
				glow.colorMode = FateSpriteColorMode.OverrideColor;
				glow.color = glowColors[glowColor];
				
				overL.colorMode = FateSpriteColorMode.OverrideColor;
				overL.color = pageColors[pageColor];
				
				overR.colorMode = FateSpriteColorMode.OverrideColor;
				overR.color = pageColors[pageColor];
				
				fate.SetForcedLayerSprite("Symbol L over", marks[mark]);
				fate.SetForcedLayerSprite("Symbol R over", marks[mark]);
				break;
				
			case "Back":
				glow.colorMode = FateSpriteColorMode.OverrideColor;
				glow.color = glowColors[glowColor];
				
				underL.colorMode = FateSpriteColorMode.OverrideColor;
				underL.color = pageColors[pageColor];
				
				underR.colorMode = FateSpriteColorMode.OverrideColor;
				underR.color = pageColors[pageColor];
				
				fate.SetForcedLayerSprite("Symbol L under", marks[mark]);
				fate.SetForcedLayerSprite("Symbol R under", marks[mark]);
				break;
				
			case "FrontLeft":
				overL.colorMode = FateSpriteColorMode.OverrideColor;
				overL.color = pageColors[pageColor];
				
				fate.SetForcedLayerSprite("Symbol L over", marks[mark]);
				break;
				
			case "FrontRight":
				overR.colorMode = FateSpriteColorMode.OverrideColor;
				overR.color = pageColors[pageColor];
				
				fate.SetForcedLayerSprite("Symbol R over", marks[mark]);
				break;
				
			case "BackLeft":
				underL.colorMode = FateSpriteColorMode.OverrideColor;
				underL.color = pageColors[pageColor];
				
				fate.SetForcedLayerSprite("Symbol L under", marks[mark]);
				break;
				
			case "BackRight":
				underR.colorMode = FateSpriteColorMode.OverrideColor;
				underR.color = pageColors[pageColor];
				
				fate.SetForcedLayerSprite("Symbol R under", marks[mark]);
				break;
				
			case "Glow":
				glow.colorMode = FateSpriteColorMode.OverrideColor;
				glow.color = glowColors[glowColor];
				break;
		}	
	}
	
	private void ClearPage ()
	{
		FateAnimator fate = GetComponent<FateAnimator>();
		
		fate.ClearForcedLayerSprites();
	}

	protected override void Animate ()
	{
		// Pages are repainted only when Animating is false; otherwise base.Animate runs with the
		// pages unchanged.
		if (!Animating)
		{
			ClearPage();
			
			switch (currentmark)
			{
				case 0:
					SetPage("Front", 0, 0, 0);
					SetPage("Back", 1, 1, 1);
					break;
					
				case 1:
					SetPage("Front", 1, 1, 1);
					SetPage("Back", 2, 2, 2);
					break;
					
				case 2:
					SetPage("Front", 2, 2, 2);
					SetPage("Back", 3, 3, 3);
					break;
					
				// At step 3 the back shows two marks, 4 on the left and 5 on the right, which step
				// 4 then carries onto the front.
				case 3:
					SetPage("Front", 3, 3, 3);
					SetPage("BackLeft", 4, 4, 4);
					SetPage("BackRight", 5, 5, 5);
					break;
					
				case 4:
					SetPage("Glow", 4, 4, 4);
					SetPage("FrontLeft", 4, 4, 4);
					SetPage("FrontRight", 5, 5, 5);
					SetPage("Back", 0, 0, 0);
					break;
			}
		}
		
		base.Animate ();
	}
	
	/// <summary>
	/// Example: after step 2, the front becomes mark 3 with page and glow color 3, and currentmark
	/// moves to 3.
	/// </summary>
	protected override void AnimateComplete ()
	{
		ClearPage();
		
		switch (currentmark)
		{
			case 0:
				SetPage("Front", 1, 1, 1);
				break;
				
			case 1:
				SetPage("Front", 2, 2, 2);
				break;
				
			case 2:
				SetPage("Front", 3, 3, 3);
				break;
				
			case 3:
				SetPage("Glow", 4, 4, 4);
				SetPage("FrontLeft", 4, 4, 4);
				SetPage("FrontRight", 5, 5, 5);
				break;
				
			case 4:
				SetPage("Front", 0, 0, 0);
				break;
		}
			
		FateAnimator fate = GetComponent<FateAnimator>();
		fate.SetSequence("Turn", 0, true);
		
		currentmark ++;
		if (currentmark > 4)
		{
			currentmark = 0;
		}
			
		base.AnimateComplete ();
	}
	#endregion
}
