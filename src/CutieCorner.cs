/*
 * Shows a character's thumbnail mark inside a tinted panel that slides between an offscreen point
 * and its home position. Start fills a table of mark offsets for each character and parks the
 * panel at (-200, -200). GenerateMark then loads the mark texture, tints the panel and places the
 * mark from that table. AnimateIn and AnimateOut tween the panel in and out. GenerateMark depends
 * on Start having run first, because the table is empty until then.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class CutieCorner : MonoBehaviour
{
    public string Pony;
    public tk2dSprite sprite;
    public tk2dSpriteFromTexture item;

    /// <summary>
    /// Local offset of the mark inside the panel, keyed by the exact name passed to GenerateMark. A
    /// name missing from this table makes the lookup throw.
    /// </summary>
    private Dictionary<string, Vector2> MarkPositions = new Dictionary<string, Vector2>();

    private void Start()
    {
        MarkPositions = new Dictionary<string, Vector2>();
        MarkPositions.Add("AppleJack", new Vector2(105f, 85f));
        MarkPositions.Add("RainbowDash", new Vector2(92f, 70f));
        MarkPositions.Add("TwilightSparkle", new Vector2(90f, 93f));
        MarkPositions.Add("PinkiePie", new Vector2(90f, 90f));
        MarkPositions.Add("Fluttershy", new Vector2(90f, 100f));
        MarkPositions.Add("Rarity", new Vector2(95f, 85f));
        MarkPositions.Add("Blossomforth", new Vector2(95f, 85f));
        MarkPositions.Add("Buttonbelle", new Vector2(100f, 85f));
        MarkPositions.Add("CocoPommel", new Vector2(100f, 95f));
        MarkPositions.Add("LilyBlossom", new Vector2(85f, 103f));
        MarkPositions.Add("PrincessCadence", new Vector2(100f, 100f));
        MarkPositions.Add("PrincessCelestia", new Vector2(90f, 90f));
        MarkPositions.Add("Trixie", new Vector2(90f, 90f));
        MarkPositions.Add("NurseRedheart", new Vector2(90f, 90f));
        MarkPositions.Add("StarlightGlimmer", new Vector2(90f, 90f));
        MarkPositions.Add("PurseyPink", new Vector2(90f, 90f));
        MarkPositions.Add("FlowerWishes", new Vector2(90f, 90f));
        MarkPositions.Add("AmberWaves", new Vector2(85f, 85f));
        MarkPositions.Add("Cheerilee", new Vector2(80f, 95f));
        MarkPositions.Add("CherryBerry", new Vector2(75f, 100f));
        MarkPositions.Add("Coloratura", new Vector2(90f, 90f));
        MarkPositions.Add("JewelJoy", new Vector2(80f, 85f));
        MarkPositions.Add("PhotoFinish", new Vector2(90f, 90f));
        MarkPositions.Add("Pretzel", new Vector2(85f, 95f));
        MarkPositions.Add("PrincessFlurryHeart", new Vector2(90f, 90f));
        MarkPositions.Add("PrincessLuna", new Vector2(90f, 90f));
        MarkPositions.Add("RoyalRibbon", new Vector2(85f, 90f));
        MarkPositions.Add("SapphireShores", new Vector2(95f, 95f));
        MarkPositions.Add("SeaSwirl", new Vector2(90f, 90f));
        MarkPositions.Add("WildFlower", new Vector2(105f, 80f));

        // Starts at the same offscreen point that AnimateOut returns to, so the first AnimateIn
        // slides in from there.
        sprite.transform.localPosition = new Vector3(-200f, -200f, -1);
    }

    public void AnimateIn()
    {
        Transform target = sprite.transform;

        // Killing the tweens on this transform first stops a running AnimateOut from fighting the
        // new move when calls overlap.
        DOTween.Kill(target);
        // Waits 0.5 s, then eases to the local origin over 1 s, so the panel settles 1.5 s after
        // the call.
        target.DOLocalMove(new Vector3(0f, 0f, -1f), 1f)
            .SetEase(Ease.OutCubic)
            .SetDelay(0.5f);
    }
    public void AnimateOut()
    {
        Transform target = sprite.transform;
        DOTween.Kill(target);

        target.DOLocalMove(new Vector3(-200f, -200f, -1f), 0.5f)
            .SetEase(Ease.OutCubic);
    }

    public void RemoveMark()
    {
        // Clears only the stored name. The texture, tint and mark position stay as GenerateMark
        // left them.
        Pony = string.Empty;
    }

    public void GenerateMark(string pony)
    {
        // Resources.Load returns null for a missing path, and the as cast then leaves the texture
        // null.
        item.texture = Resources.Load("Images/Ponies/" + pony + "/CutieMark-Thumb") as Texture;
        item.anchor = tk2dBaseSprite.Anchor.MiddleCenter;
        // At 1 pixel per meter the sprite's size in units equals the texture's size in pixels,
        // which matches the pixel-sized offsets in MarkPositions.
        item.spriteCollectionSize.pixelsPerMeter = 1f;
        // Rebuilds the sprite so the new texture, anchor and scale take effect immediately.
        item.ForceBuild();
        sprite.color = SaveManager.CharacterColors[pony];
        Pony = pony;
        // Example: "Rarity" maps to (95, 85), which puts the mark at local (95, 85, -1).
        Vector2 pos = MarkPositions[pony];
        item.transform.localPosition = new Vector3(pos.x, pos.y, -1);
    }
}
