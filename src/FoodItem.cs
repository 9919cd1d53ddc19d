/*
 * A Unity component for one food or drink item whose FoodStatus selects its behaviour. When
 * unlocked it wobbles to draw attention, tweens back to a home position (optionally a spot on a
 * plate ring), swaps sprites for morphing and bite stages, and pours a tinted stream into cups.
 * Start reads the item's identity from its parent's name and finds the shadow sprite; SetupSnap
 * then prepares the "Pour" child for pour types. Update turns the collider on only while unlocked,
 * refills a held ladle near the bowl, and fades the shadow of pour items by their distance from
 * home. The ladle level is shared by PourLadel, SetLadel and Update; isPouring and pouringSlot are
 * shared by the pour methods and StopPour.
 */
using UnityEngine;
using DG.Tweening;

public class FoodItem : MonoBehaviour
{
    /// <summary>
    /// Most public methods return at once unless status is the kind they handle; an item left at
    /// None can never be unlocked.
    /// </summary>
    public enum FoodStatus { None, EdibleDrag, EdibleEat, Pour, PourLadel, Serve, Slice };

    /// <summary>
    /// True: pouring tilts the item and plays the cup-fill sound. False: it plays the spray sound,
    /// StopPour adds a fizz, and a held Pour item that is not a barrel tilts in Update.
    /// </summary>
    public bool doesRotate = true;
    /// <summary>
    /// When true, CheckMorph switches the sprite to itemName + "_" + morphName and CheckUnMorph
    /// switches it back.
    /// </summary>
    public bool doesMorph = false;
    /// <summary>
    /// Eat also uses this in its bite sprite names whenever it is non-empty, even if doesMorph is
    /// false.
    /// </summary>
    public string morphName = string.Empty;
    [HideInInspector]
    public StoreValues values;

    public FoodStatus status = FoodStatus.None;
    /// <summary>
    /// A non-zero value replaces the computed plate ring position in Move.
    /// </summary>
    public Vector3 PlateOffset = Vector3.zero;
    /// <summary>
    /// Subtracted from values.Capacity when the item is fully eaten.
    /// </summary>
    public int Size = 1;
    /// <summary>
    /// Stops Update from tilting a held, non-rotating Pour item.
    /// </summary>
    public bool isBarrel = false;

    [HideInInspector]
    public bool isPouring = false;
    [HideInInspector]
    public Transform PourOffset;
    /// <summary>
    /// Slot of the cup last filled, passed to the voice line in StopPour; -1 until the first fill.
    /// </summary>
    int pouringSlot = -1;

    /// <summary>
    /// Update copies !Locked into the collider every frame, so a locked item has no active
    /// collider.
    /// </summary>
    bool Locked = true;
    /// <summary>
    /// Taken from the parent's name in Start; used to build sprite names and to pick the pour tint.
    /// </summary>
    string itemName = string.Empty;
    string directoryItem = string.Empty;
    string itemMorph = string.Empty;
    string preMorph = string.Empty;
    /// <summary>
    /// Starts at 1 and goes up once per Eat: values 2 to 4 show bite sprites and 5 destroys the
    /// item, so it takes four bites.
    /// </summary>
    int eatState = 1;
    /// <summary>
    /// Ladle level from 0 (empty) to 48 (full).
    /// </summary>
    float ladelFill = 48;
    /// <summary>
    /// Local y of the Liquid child when empty (ladelMin) and when full (ladelMax); the 75-unit gap
    /// is scaled by ladelFill / 48.
    /// </summary>
    float ladelMin = -106.0f;
    float ladelMax = -31.0f;

    /// <summary>
    /// The "Shadow" child of the grandparent, which is the parent's sibling; its alpha is driven in
    /// Update.
    /// </summary>
    tk2dSprite shadow;

    /// <summary>
    /// Centre angle for the wobble; SetUnlocked reads it again so the wobble centres on the current
    /// rotation.
    /// </summary>
    float InitialRotZ;
    /// <summary>
    /// The looping attention sequence; kept so it can be killed on lock, on destroy or before a new
    /// one starts.
    /// </summary>
    Sequence wobble;
    [HideInInspector]
    public Vector3 LocalHome;
    [HideInInspector]
    public Vector3 DragOffset;
    [HideInInspector]
    public bool isDown = false;

    /// <summary>
    /// Unlocks the item and starts the wobble, except for None items, which stay locked and still.
    /// </summary>
    public void SetUnlocked()
    {
        if (status == FoodStatus.None)
        {
            return;
        }

        Locked = false;
        InitialRotZ = transform.localRotation.eulerAngles.z;
        DrawAttention();
    }

    /// <summary>
    /// Stops the wobble; the collider is switched off on the next Update.
    /// </summary>
    public void SetLocked()
    {
        Locked = true;
        KillWobble();
    }

    /// <summary>
    /// Kills the endlessly looping wobble so it does not go on tweening this transform after the
    /// object is gone.
    /// </summary>
    void OnDestroy()
    {
        KillWobble();
    }

    /// <summary>
    /// Clearing the field after Kill makes a second call do nothing.
    /// </summary>
    void KillWobble()
    {
        if (wobble != null)
        {
            wobble.Kill();
            wobble = null;
        }
    }

	/// <summary>
	/// Assumes a parent and a grandparent that has a "Shadow" child; a missing one throws here,
	/// before SetupSnap runs.
	/// </summary>
	void Start ()
    {
        InitialRotZ = transform.localRotation.eulerAngles.z;
        itemName = transform.parent.name;
        // The text before the first underscore; for example, a parent named "Common_Drinks-01"
        // gives "Common".
        directoryItem = itemName.Split('_')[0];
        shadow = transform.parent.parent.Find("Shadow").GetComponent<tk2dSprite>();

        SetupSnap();
    }

    /// <summary>
    /// For pour items, caches Pour/Snap as PourOffset and shows the Pour child, but hides its Anim
    /// until a pour actually starts.
    /// </summary>
    void SetupSnap()
    {
        if (status == FoodStatus.Pour || status == FoodStatus.PourLadel)
        {
            PourOffset = transform.Find("Pour").Find("Snap");
            transform.Find("Pour").gameObject.SetActive(true);
            transform.Find("Pour").Find("Anim").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Kills any earlier sequence first so that only one wobble runs. One cycle turns to +5
    /// degrees, then to -5 and back to +5 (two yoyo loops), then returns to the centre angle, each
    /// step 0.1 s.
    /// </summary>
    void DrawAttention()
    {
        KillWobble();
        Sequence s = DOTween.Sequence();
        wobble = s;
        s.Append(transform.DOLocalRotate(new Vector3(0, 0, InitialRotZ + 5), 0.1f));
        s.Append(transform.DOLocalRotate(new Vector3(0, 0, InitialRotZ - 5), 0.1f).SetLoops(2, LoopType.Yoyo));
        s.Append(transform.DOLocalRotate(new Vector3(0, 0, InitialRotZ), 0.1f));
        // The pause is picked once when the sequence is built, so every repeat waits the same 4 to
        // 8 seconds until the next unlock rebuilds it.
        s.AppendInterval(Random.Range(4.0f, 8.0f));
        s.SetLoops(-1, LoopType.Restart);

        s.Play();
    }

    /// <summary>
    /// A ladle always returns to LocalHome and restores its resting look when the tween ends; other
    /// items can first have a new plate home computed.
    /// </summary>
    public void Move(bool platePlace = false)
    {
        if (status == FoodStatus.PourLadel)
        {
            transform.DOLocalMove(LocalHome, 0.5f).SetEase(Ease.OutBack).OnComplete(ResetLadel);
        }
        else
        {
            if (platePlace)
            {
                // The ring is split into MaxCapacity equal angles, and the item's place index
                // picks one. For example, capacity 4 gives 90 degrees, and place 2 gives 180
                // degrees, which turns up * 75 into about (0, -75); the z of -5 is then added.
                int maxCap = values.MaxCapacity;
                float angleDif = 360.0f / maxCap;
                float foodAngle = angleDif * values.FindPlace(transform);
                Vector3 pos = Quaternion.Euler(0, 0, foodAngle) * Vector3.up * 75.0f;
                LocalHome = new Vector3(pos.x, pos.y, -5);
                // FindPlace has already been called at this point; only the computed position is
                // discarded in favour of the fixed offset.
                if (PlateOffset != Vector3.zero)
                {
                    LocalHome = PlateOffset;
                }
            }

            transform.DOLocalMove(LocalHome, 0.5f).SetEase(Ease.OutBack);
        }
    }

    /// <summary>
    /// Only EdibleDrag and PourLadel items react. preMorph is saved before the sprite switch so
    /// CheckUnMorph can restore it; a ladle then shows its liquid through SetLadel.
    /// </summary>
    public void CheckMorph()
    {
        if (!(status == FoodStatus.EdibleDrag || status == FoodStatus.PourLadel))
        {
            return;
        }

        if (doesMorph == true)
        {
            tk2dSprite itemSprite = transform.GetComponent<tk2dSprite>();
            preMorph = itemSprite.GetCurrentSpriteDef().name;
            itemSprite.SetSprite(itemName + "_" + morphName);
        }

        if (status == FoodStatus.PourLadel)
        {
            SetLadel();
        }
    }

    /// <summary>
    /// Reverses CheckMorph. If CheckMorph never stored a name, preMorph is still empty when it is
    /// restored here.
    /// </summary>
    public void CheckUnMorph()
    {
        if (!(status == FoodStatus.EdibleDrag || status == FoodStatus.PourLadel))
        {
            return;
        }

        if (doesMorph == true)
        {
            tk2dSprite itemSprite = transform.GetComponent<tk2dSprite>();
            itemSprite.SetSprite(preMorph);
        }

        if (status == FoodStatus.PourLadel)
        {
            // Puts a ladle back to unit scale; it does not undo the child visibility set by
            // SetLadel.
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// A ladle picked up at rest (not tweening) starts full. One grabbed while still moving keeps
    /// its level, and killing its tweens also stops the return tween before its OnComplete can run
    /// ResetLadel.
    /// </summary>
    void SetLadel()
    {
        if (!DOTween.IsTweening(transform))
        {
            ladelFill = 48;
        }
        DOTween.Kill(transform);

        // For example, ladelFill 24 gives 24 / 48 * 75 = 37.5, so the liquid sits at -106 + 37.5 =
        // -68.5.
        float fillValue = (float)(ladelFill / 48.0f) * Mathf.Abs(ladelMin - ladelMax);
        transform.Find("Liquid").localPosition = new Vector3(transform.Find("Liquid").localPosition.x, ladelMin + fillValue, -1);

        // While held, only Mask and Liquid are visible; Pour is left untouched because pouring
        // controls it.
        foreach (Transform child in transform)
        {
            if (child.name == "Pour")
            {
                continue;
            }
            else if (child.name == "Mask" || child.name == "Liquid")
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The resting look shows Mask and Overlay in place of Liquid. The status check matters because
    /// this runs as a tween callback.
    /// </summary>
    void ResetLadel()
    {
        if (status != FoodStatus.PourLadel)
        {
            return;
        }
        
        foreach (Transform child in transform)
        {
            if (child.name == "Pour")
            {
                continue;
            }
            else if (child.name == "Mask" || child.name == "Overlay")
            {
                child.gameObject.SetActive(true);
            }
            else
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Only EdibleEat items can be bitten. Each call plays crumbs and a munch sound, then either
    /// shows the next bite sprite or, after the fourth bite, removes the item and updates the
    /// eater's capacity.
    /// </summary>
    public void Eat()
    {
        if (status != FoodStatus.EdibleEat)
        {
            return;
        }

        eatState++;
        if (TableUIManager.instance != null)
        {
            TableUIManager.instance.CreateCrumbDust(transform.position);
        }
        // Random.Range with int bounds picks 1 to 4. The pitch rises by 0.1 per slot, so slot 2
        // gives 1.1.
        SoundManager.PlaySound("sfx27_munch" + Random.Range(1, 5), true, true, 0, 0.9f + values.Slot * 0.1f, 1f, true);
        if (eatState <= 4)
        {
            tk2dSprite itemSprite = transform.GetComponent<tk2dSprite>();
            if (string.IsNullOrEmpty(morphName))
            {
                // For example, the second bite of an item without morph shows itemName + "_2".
                itemSprite.SetSprite(itemName + "_" + eatState);
            }
            else
            {
                itemSprite.SetSprite(itemName + "_" + morphName + "_" + eatState);
            }
        }
        else
        {
            // Food Tracking
            if (MainController.instance.loadedScene.IndexOf("-Table") != -1)
            {
                // Counted only when the loaded scene's name contains "-Table".
                MainController.instance.TableTrackingData["Food Eatten"]++;
            }

            // Unity destroys the object at the end of the frame, so the lines below can still use
            // transform and values.
            Destroy(gameObject);
            values.Capacity -= Size;
            values.RemovePlace(transform);

            // While room remains, the eater plays voice line "07". When capacity hits zero, a
            // countdown runs instead: each time it reaches zero, line "09" plays and the countdown
            // resets to 2, 3 or 4.
            if (values.Capacity > 0)
            {
                SpeechBubbleUIManager.instance.PlayVO(values.Slot, "07");
            }
            else
            {
                values.burpAmount--;
                if (values.burpAmount <= 0)
                {
                    values.burpAmount = Random.Range(2, 5);
                    SpeechBubbleUIManager.instance.PlayVO(-1, "09", values.Slot);
                }
            }
        }
    }

    /// <summary>
    /// Sets the pour-stream tint from the item's full name; any name not listed gets plain white.
    /// </summary>
    void SetColor(tk2dSprite sprite)
    {
        switch (itemName)
        {
            case "Common_Drinks-01":
                sprite.color = new Color(0.5019608f, 0.0f, 0.7411765f, 1);
                break;
            case "Common_Drinks-02":
                sprite.color = new Color(0.9568628f, 0.627451f, 0.8470588f, 1);
                break;
            case "Common_Drinks-03":
                sprite.color = new Color(0.4705882f, 0.2392157f, 0.1254902f, 1);
                break;
            case "Common_Drinks-04":
                sprite.color = new Color(1f, 0.9411765f, 0.6666667f, 1);
                break;
            case "Common_Drinks-05":
                sprite.color = new Color(0.5411765f, 0.7843137f, 0.1960784f, 1);
                break;
            case "Common_Drinks-06":
                sprite.color = new Color(0.945098f, 0.4352941f, 0.8196079f, 1);
                break;
            case "Common_Drinks-07":
                sprite.color = new Color(0.1019608f, 0.6666667f, 0.8941177f, 1);
                break;
            case "Common_Drinks-08":
                sprite.color = new Color(0.1764706f, 0.1764706f, 0.5803922f, 1);
                break;
            case "Common_Drinks-09":
                sprite.color = new Color(0.9764706f, 0.6392157f, 0.4980392f, 1);
                break;
            case "Common_Drinks-10":
                sprite.color = new Color(0.6470588f, 0.8196079f, 0.1411765f, 1);
                break;
            case "Common_Drinks-11":
                sprite.color = new Color(0.4941177f, 0.05490196f, 0.2f, 1);
                break;
            case "Common_Drinks-12":
                sprite.color = new Color(0.9764706f, 0.5960785f, 0.02352941f, 1);
                break;
            case "Common_Drinks-13":
                sprite.color = new Color(0.9607843f, 0.5058824f, 0.01568628f, 1);
                break;
            case "AppleJack_Drinks-01":
                sprite.color = new Color(0.9294118f, 0.3568628f, 0.2039216f, 1);
                break;
            case "AppleJack_Drinks-02":
                sprite.color = new Color(0.9764706f, 0.5686275f, 0.3019608f, 1);
                break;
            case "AppleJack_Drinks-03":
                sprite.color = new Color(1f, 1f, 1f, 1);
                break;
            case "AppleJack_Drinks-04":
                sprite.color = new Color(0.7215686f, 0.1411765f, 0.1137255f, 1);
                break;
            case "AppleJack_Drinks-05":
                sprite.color = new Color(0.9372549f, 0.9215686f, 0.2941177f, 1);
                break;
            case "AppleJack_Drinks-06":
                sprite.color = new Color(0.627451f, 0.09803922f, 0.1058824f, 1);
                break;
            case "RainbowDash_Drinks-01":
                sprite.color = new Color(0.2901961f, 0.5019608f, 0.9490196f, 1);
                break;
            case "RainbowDash_Drinks-02":
                sprite.color = new Color(0.7490196f, 0.8313726f, 1f, 1);
                break;
            case "RainbowDash_Drinks-03":
                sprite.color = new Color(0.3490196f, 0.6862745f, 0.8196079f, 1);
                break;
            case "RainbowDash_Drinks-04":
                sprite.color = new Color(0.7960784f, 0.8666667f, 0f, 1);
                break;
            case "RainbowDash_Drinks-05":
                sprite.color = new Color(0.7882353f, 0.09411765f, 0.3254902f, 1);
                break;
            case "RainbowDash_Drinks-06":
                sprite.color = new Color(1f, 0.7490196f, 0f, 1);
                break;
            case "TwilightSparkle_Drinks-01":
                sprite.color = new Color(0.4470588f, 0.1568628f, 0.05882353f, 1);
                break;
            case "TwilightSparkle_Drinks-02":
                sprite.color = new Color(1f, 0.7490196f, 0.3019608f, 1);
                break;
            case "TwilightSparkle_Drinks-03":
                sprite.color = new Color(0.8313726f, 0.6745098f, 0.3568628f, 1);
                break;
            case "TwilightSparkle_Drinks-04":
                sprite.color = new Color(0.5294118f, 0.2980392f, 0.09803922f, 1);
                break;
            case "TwilightSparkle_Drinks-05":
                sprite.color = new Color(1f, 0.8941177f, 0.5176471f, 1);
                break;
            case "TwilightSparkle_Drinks-06":
                sprite.color = 1 * new Color(0.9137255f, 0.6588235f, 0f, 1);
                break;
            case "PinkiePie_Drinks-01":
                sprite.color = new Color(1f, 0.3215686f, 0.4f, 1);
                break;
            case "PinkiePie_Drinks-02":
                sprite.color = new Color(1f, 0.8941177f, 0.6156863f, 1);
                break;
            case "PinkiePie_Drinks-03":
                sprite.color = new Color(0.4039216f, 0.8784314f, 1f, 1);
                break;
            case "PinkiePie_Drinks-04":
                sprite.color = new Color(0.9372549f, 0.08235294f, 0.2941177f, 1);
                break;
            case "PinkiePie_Drinks-05":
                sprite.color = new Color(0.9490196f, 0.2352941f, 0.07843137f, 1);
                break;
            case "PinkiePie_Drinks-06":
                sprite.color = new Color(0.7215686f, 0.1058824f, 0.1529412f, 1);
                break;
            case "Fluttershy_Drinks-01":
                sprite.color = new Color(1f, 0.2862745f, 0.4156863f, 1);
                break;
            case "Fluttershy_Drinks-02":
                sprite.color = new Color(0.6705883f, 0.4156863f, 0.3411765f, 1);
                break;
            case "Fluttershy_Drinks-03":
                sprite.color = new Color(1f, 0.6509804f, 0.6941177f, 1);
                break;
            case "Fluttershy_Drinks-04":
                sprite.color = new Color(1f, 0.8862745f, 0.5529412f, 1);
                break;
            case "Fluttershy_Drinks-05":
                sprite.color = new Color(0.8039216f, 0.254902f, 0.1176471f, 1);
                break;
            case "Fluttershy_Drinks-06":
                sprite.color = new Color(0.7450981f, 0.4784314f, 0.07450981f, 1);
                break;
            case "Rarity_Drinks-01":
                sprite.color = new Color(0.4666667f, 0.4313726f, 0.7137255f, 1);
                break;
            case "Rarity_Drinks-02":
                sprite.color = new Color(0.8431373f, 0.9176471f, 0.5215687f, 1);
                break;
            case "Rarity_Drinks-03":
                sprite.color = new Color(0.9803922f, 0.8431373f, 0.9137255f, 1);
                break;
            case "Rarity_Drinks-04":
                sprite.color = new Color(0.4941177f, 0.1411765f, 0.627451f, 1);
                break;
            case "Rarity_Drinks-05":
                sprite.color = new Color(0.1058824f, 0.17254902f, 0.36862746f, 1);
                break;
            case "Rarity_Drinks-06":
                sprite.color = new Color(0.6901961f, 0.1058824f, 0.1921569f, 1);
                break;
            case "Rarity_Drinks-07":
                sprite.color = new Color(0.9411765f, 0.6509804f, 0.7960784f, 1);
                break;
            case "PrincessCelestia_Drinks-01":
                sprite.color = new Color(0.9411765f, 0.5333334f, 0f, 1);
                break;
            case "PrincessCelestia_Drinks-02":
                sprite.color = new Color(1f, 0.9019608f, 0.6039216f, 1);
                break;
            case "PrincessCelestia_Drinks-03":
                sprite.color = new Color(0.972549f, 0.8078431f, 1f, 1);
                break;
            case "PrincessCelestia_Drinks-04":
                sprite.color = new Color(0.627451f, 0.5372549f, 0.9019608f, 1);
                break;
            case "PrincessCelestia_Drinks-05":
                sprite.color = new Color(0.01568628f, 0.4156863f, 0.5137255f, 1);
                break;
            case "PrincessCelestia_Drinks-06":
                sprite.color = new Color(1f, 0.8235294f, 0f, 1);
                break;
            case "PrincessCelestia_Drinks-07":
                sprite.color = new Color(0.7098039f, 0.8705882f, 0.7411765f, 1);
                break;
            case "PrincessCelestia_Drinks-08":
                sprite.color = new Color(0.9843137f, 0.6862745f, 0.4745098f, 1);
                break;
            case "PrincessCelestia_Drinks-09":
                sprite.color = new Color(0.2039216f, 0.09019608f, 0.3529412f, 1);
                break;
            case "Blossomforth_Drinks-01":
                sprite.color = new Color(1f, 0.1098039f, 0.1843137f, 1);
                break;
            case "Buttonbelle_Drinks-01":
                sprite.color = new Color(0.5490196f, 0.7843137f, 0.6980392f, 1);
                break;
            case "CocoPommel_Drinks-01":
                sprite.color = new Color(0.7490196f, 0.4352941f, 0.7019608f, 1);
                break;
            case "CocoPommel_Drinks-02":
                sprite.color = new Color(0.6509804f, 0.7803922f, 0.9176471f, 1);
                break;
            case "LilyBlossom_Drinks-01":
                sprite.color = new Color(0.5647059f, 0.8588235f, 0.3490196f, 1);
                break;
            case "PrincessCadence_Drinks-01":
                sprite.color = new Color(1f, 0.4392157f, 0.5686275f, 1);
                break;
            case "PrincessCadence_Drinks-02":
                sprite.color = new Color(0.2588235f, 0.7568628f, 0.7686275f, 1);
                break;
            case "PrincessCadence_Drinks-03":
                sprite.color = new Color(0.9764706f, 0.6352941f, 0.7137255f, 1);
                break;
            case "Trixie_Drinks-01":
                sprite.color = new Color(0.6039216f, 0.5882353f, 0.8196079f, 1);
                break;
            case "NurseRedheart_Drinks-01":
                sprite.color = new Color(0.2745098f, 0.5137255f, 0.2705883f, 1);
                break;
            case "StarlightGlimmer_Drinks-01":
                sprite.color = new Color(0.6470588f, 0.7921569f, 1f, 1);
                break;
            case "StarlightGlimmer_Drinks-02":
                sprite.color = new Color(0.3803922f, 0.7803922f, 0.7686275f, 1);
                break;
            case "PurseyPink_Drinks-01":
                sprite.color = new Color(0.8823529f, 0.5215687f, 0.6980392f, 1);
                break;
            case "PurseyPink_Drinks-02":
                sprite.color = new Color(0.9686275f, 0.9647059f, 0.7333334f, 1);
                break;
            case "FlowerWishes_Drinks-01":
                sprite.color = new Color(0.9803922f, 0.7529412f, 0f, 1);
                break;
            case "FlowerWishes_Drinks-02":
                sprite.color = new Color(0.3215686f, 0.5921569f, 0.2470588f, 1);
                break;
            case "AmberWaves_Drinks-01":
                sprite.color = new Color(1f, 1f, 0.7921569f, 1);
                break;
            case "Cheerilee_Drinks-01":
                sprite.color = new Color(0.8823529f, 0.2352941f, 0.1921569f, 1);
                break;
            case "CherryBerry_Drinks-01":
                sprite.color = new Color(0.6745098f, 0.08235294f, 0.07843137f, 1);
                break;
            case "Coloratura_Drinks-01":
                sprite.color = new Color(0.9294118f, 0.4f, 0.6039216f, 1);
                break;
            case "JewelJoy_Drinks-01":
                sprite.color = new Color(0.2235294f, 0.1490196f, 0.4588235f, 1);
                break;
            case "PhotoFinish_Drinks-01":
                sprite.color = new Color(0.3803922f, 0.3647059f, 0.5607844f, 1);
                break;
            case "Pretzel_Drinks-01":
                sprite.color = new Color(0.3176471f, 0.7333333f, 0f, 1);
                break;
            case "PrincessFlurryHeart_Drinks-01":
                sprite.color = new Color(0.9490196f, 0.6941177f, 0.6823530f, 1);
                break;
            case "PrincessLuna_Drinks-01":
                sprite.color = new Color(0.1882353f, 0.2862745f, 0.4901961f, 1);
                break;
            case "RoyalRibbon_Drinks-01":
                sprite.color = new Color(0.627451f, 0.1686275f, 0.1921569f, 1);
                break;
            case "SapphireShores_Drinks-01":
                sprite.color = new Color(0.4509804f, 0.6627451f, 0.9960784f, 1);
                break;
            case "SeaSwirl_Drinks-01":
                sprite.color = new Color(1f, 0.7921569f, 0.4156863f, 1);
                break;
            case "WildFlower_Drinks-01":
                sprite.color = new Color(0.682353f, 0.5490196f, 0.1921569f, 1);
                break;
            default:
                sprite.color = new Color(1, 1, 1, 1);
                break;
        }
    }

    /// <summary>
    /// Only Pour items pour. The tilt of 45 * scale.x mirrors with the item, so a flipped item
    /// (scale.x of -1) tilts to -45. A full cup stops the pour without turning the item upright.
    /// </summary>
    public void Pour(Transform t)
    {
        if (status != FoodStatus.Pour)
        {
            return;
        }

        if (doesRotate)
        {
            transform.DORotate(new Vector3(0, 0, 45 * transform.localScale.x), 0.25f).SetEase(Ease.OutBack);
        }
        Cups cup = t.GetComponent<Cups>();
        if (!cup.CheckFull())
        {
            isPouring = true;
            pouringSlot = cup.slot;
            if (doesRotate)
            {
                SoundManager.PlaySound("sfx25_cup_fill", false, true, 0f, 1f, 1f, false);
            }
            else
            {
                SoundManager.PlaySound("sfx_seltzer_spray_01", false, true, 0f, 1f, 1f, false);
            }
            // The tint must be set before ChangeColor so that the cup takes this item's colour.
            SetColor(transform.Find("Pour").Find("Anim").GetComponent<tk2dSprite>());
            cup.Fill();
            cup.ChangeColor(transform.Find("Pour").Find("Anim").GetComponent<tk2dSprite>().color);
            // Restarts the stream animation only when it is not already playing, so repeated calls
            // during one pour don't reset it.
            if (!transform.Find("Pour").Find("Anim").GetComponent<tk2dSpriteAnimator>().IsPlaying("Pour"))
            {
                transform.Find("Pour").Find("Anim").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
            }
            transform.Find("Pour").Find("Anim").gameObject.SetActive(true);
        }
        else
        {
            StopPour();
        }
    }

    /// <summary>
    /// Ends a Pour item's pour and rotates it back to upright.
    /// </summary>
    public void UnPour()
    {
        if (status != FoodStatus.Pour)
        {
            return;
        }

        StopPour(true);
    }
    
    /// <summary>
    /// Like Pour, but it also needs liquid in the ladle. Each fill drains 0.5, so a full ladle of
    /// 48 lasts 96 fills before StopPour cuts it off.
    /// </summary>
    public void PourLadel(Transform t)
    {
        if (status != FoodStatus.PourLadel)
        {
            return;
        }

        if (doesRotate)
        {
            transform.DORotate(new Vector3(0, 0, 45 * transform.localScale.x), 0.25f).SetEase(Ease.OutBack);
        }

        Cups cup = t.GetComponent<Cups>();
        if (!cup.CheckFull())
        {
            if (ladelFill > 0)
            {
                isPouring = true;
                pouringSlot = cup.slot;
                SoundManager.PlaySound("sfx25_cup_fill", false, true, 0f, 1f, 1f, false);
                SetColor(transform.Find("Pour").Find("Anim").GetComponent<tk2dSprite>());
                cup.Fill();
                cup.ChangeColor(transform.Find("Pour").Find("Anim").GetComponent<tk2dSprite>().color);
                ladelFill -= 0.5f;
                if (ladelFill <= 0)
                {
                    ladelFill = 0;
                }
                if (!transform.Find("Pour").Find("Anim").GetComponent<tk2dSpriteAnimator>().IsPlaying("Pour"))
                {
                    transform.Find("Pour").Find("Anim").GetComponent<tk2dSpriteAnimator>().PlayFromFrame(0);
                }
                transform.Find("Pour").Find("Anim").gameObject.SetActive(true);
            }
            else
            {
                StopPour();
            }
        }
        else
        {
            StopPour();
        }
    }

    /// <summary>
    /// Ends a ladle's pour and rotates it back to upright.
    /// </summary>
    public void UnPourLadel()
    {
        if (status != FoodStatus.PourLadel)
        {
            return;
        }

        StopPour(true);
    }

    /// <summary>
    /// The voice line and fizz play only if a fill actually happened since the last stop. The
    /// stream sound matching doesRotate is stopped either way, and rotate turns the item back to a
    /// world angle of 0.
    /// </summary>
    void StopPour(bool rotate = false)
    {
        if (isPouring)
        {
            isPouring = false;
            SpeechBubbleUIManager.instance.PlayVO(pouringSlot, "05");
            if (!doesRotate)
            {
                SoundManager.PlaySound("sfx_seltzer_fizz_01", true, true, 0f, Random.Range(0.9f, 1.1f), 0.5f, true);
            }
        }
        if (doesRotate)
        {
            SoundManager.StopSound("sfx25_cup_fill");
        }
        else
        {
            SoundManager.StopSound("sfx_seltzer_spray_01");
        }
        if (rotate)
        {
            transform.DORotate(new Vector3(0, 0, 0), 0.25f).SetEase(Ease.OutBack);
        }
        transform.Find("Pour").Find("Anim").GetComponent<tk2dSpriteAnimator>().Stop();
        transform.Find("Pour").Find("Anim").gameObject.SetActive(false);
    }

	void Update ()
    {
        // Locked is applied here each frame, not in SetLocked or SetUnlocked.
        GetComponent<Collider>().enabled = !Locked;

        if (status == FoodStatus.PourLadel && isDown)
        {
            // Within 150 units of the parent's "Bowl" child, a held ladle gains 1 per frame up to
            // 48, so an empty ladle fills in 48 frames. The liquid is hidden once it sits at the
            // empty height.
            float distance = Vector2.Distance(transform.position, transform.parent.Find("Bowl").position);
            if (distance < 150)
            {
                ladelFill += 1;
                if (ladelFill >= 48)
                {
                    ladelFill = 48;
                }
            }

            float fillValue = (float)(ladelFill / 48.0f) * Mathf.Abs(ladelMin - ladelMax);
            transform.Find("Liquid").localPosition = new Vector3(transform.Find("Liquid").localPosition.x, ladelMin + fillValue, -1);

            if (transform.Find("Liquid").localPosition.y <= ladelMin)
            {
                transform.Find("Liquid").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("Liquid").gameObject.SetActive(true);
            }
        }

        if (status == FoodStatus.Pour)
        {
            float dist = Vector2.Distance(transform.localPosition, LocalHome);
            // Alpha falls from 0.2 at home by 0.005 per unit of distance: 20 units gives 0.1, and
            // 40 units or more gives 0 or below.
            shadow.color = new Color(1, 1, 1,  0.2f - (dist * 0.005f));

            if (isDown && !doesRotate && !isBarrel)
            {
                transform.DORotate(new Vector3(0, 0, 45 * transform.localScale.x), 0.25f).SetEase(Ease.OutBack);
            }
        }
    }
}
