using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Prime31;
using SimpleJSON;
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static string LastSeenCharacter = string.Empty;
    public const string ID_DATA = "data";
    public const string ID_TUTORIALS = "tutorials";
    public const string ID_DAYS = "days";
    public const string ID_PONY = "pony";
    public static string LANGUAGE;
    public static string DIALECT;
    public static bool LANGUAGEINCLUDED = false;
    public static Dictionary<string, Color> CharacterBGColors;
    public static Dictionary<string, Color> CharacterColors;
    public static Dictionary<string, Color> CharacterSecondaryColors;
    public static Dictionary<long, string> CharacterNamesByCode;
    public static Dictionary<long, string> CharacterNamesBySpecialCode;
    public static Dictionary<string, string> ItemSetsByItemName;
    public static Dictionary<long, string> CharacterNamesByCode_Season2;
    public static Dictionary<long, string> CharacterNamesBySpecialCode_Season2;
    public static Dictionary<string, int> CharacterMaxLevels;
    public static Dictionary<string, float> MinorCharacterPitches;
    public static Dictionary<string, string> MinorCharacterFolders;
    public static string[] MajorAvailableCharacters = new string[]
	{
		"AppleJack",
		"RainbowDash",
		"TwilightSparkle",
		"PinkiePie",
		"Fluttershy",
		"Rarity",
		"PrincessCelestia"
	};
    public static string[] MinorAvailableCharacters = new string[]
	{
		"Blossomforth",
		"Buttonbelle",
		"CocoPommel",
		"LilyBlossom",
		"PrincessCadence",
		"Trixie",
		"NurseRedheart",
		"StarlightGlimmer",
		"PurseyPink",
		"FlowerWishes",
        "Cheerilee",
        "CherryBerry",
        "Coloratura",
        "JewelJoy",
        "PhotoFinish",
        "Pretzel",
        "PrincessFlurryHeart",
        "PrincessLuna",
        "RoyalRibbon",
        "SapphireShores",
        "SeaSwirl",
        "WildFlower"
	};
    public static string[] MinorHostCharacters_Season1 = new string[]
	{
		"Blossomforth",
		"Buttonbelle",
		"CocoPommel",
		"LilyBlossom",
		"PrincessCadence",
		"Trixie",
		"NurseRedheart",
		"StarlightGlimmer",
		"PurseyPink",
		"FlowerWishes"
	};
    public static float[] XPChart = new float[]
	{
		1f,
		1f,
		1f,
		1f,
		1f,
		0.75f,
		0.75f,
		0.75f,
		0.75f,
		0.75f,
		0.5f
	};
    public static List<string> FoodItems = new List<string>();
    public static List<string> DrinkItems = new List<string>();
    public static List<string> FavorItems = new List<string>();
    public static List<string> FoodItems_Season2 = new List<string>();
    public static List<string> DrinkItems_Season2 = new List<string>();
    public static List<string> FavorItems_Season2 = new List<string>();
    private int TotalItems;
    private int CurrentItem;
    public static bool ReleaseBuild = false;
    public static bool DebugBuild = true;

    public static bool DisableTutorials = false;
    private static JSONNode UnlockManifestParsed;
    private static JSONNode ItemManifestParsed;
    private static JSONNode LocalizationParsed;
    public GameObject Splash;
    public const string RandomDay = "SUNDAY";
    public const string RandomDay_Season2 = "SUNDAY";
    public const int PhotoLimit = 15;
    private const string LocalyticsCuriousKey = "YOUR_LOCALYTICS_SECONDARY_KEY";
    private const string LocalyticsDevKey = "YOUR_LOCALYTICS_DEV_KEY";
    private const string LocalyticsReleaseKey = "YOUR_LOCALYTICS_RELEASE_KEY";
    #region Android
    string Android_GetSystemLanguageShort()
    {
        AndroidJavaObject obj = new AndroidJavaObject("com.minotia.curiouslocalization.CuriousLocalization");
        return obj.Call<string>("GetSystemLanguageShort");
    }
    
    string Android_GetSystemLanguage()
    {
        AndroidJavaObject obj = new AndroidJavaObject("com.minotia.curiouslocalization.CuriousLocalization");
        return obj.Call<string>("GetSystemLanguage");
    }
    #endregion
    public static void SetLocalizedText(string t, tk2dTextMesh txt)
    {
        if (LANGUAGE != "en")
        {
            LocalizedText localizedText = txt.GetComponent<LocalizedText>();

            if (localizedText != null && localizedText.linkedText != null)
            {
                txt.renderer.enabled = false;

                localizedText.linkedText.text = t.ToUpper();
                localizedText.linkedText.gameObject.SetActive(true);
                return;
            }
            else
            {
                #region OLD WAY
                
                string[] tSplit = txt.font.name.Split(" data"[0]);
                string tName = tSplit[0];
                txt.font = AssetBundleManager.instance.LoadFontAssetFromMemory("fonts", tName);
                txt.Commit();

                #endregion
            }
        }
        txt.text = t.ToUpper();
    }

    public static void SetLocalizedString(string type, string id, tk2dTextMesh txt)
    {
        if (LANGUAGE != "en")
        {
            LocalizedText localizedText = txt.GetComponent<LocalizedText>();

            if (localizedText != null && localizedText.linkedText != null)
            {
                txt.renderer.enabled = false;

                localizedText.linkedText.text = LocalizationParsed[type][id];
                localizedText.linkedText.text = localizedText.linkedText.text.ToUpper();
                localizedText.linkedText.gameObject.SetActive(true);
                return;
            }
            else
            {
                #region OLD WAY

                string[] tSplit = txt.font.name.Split(" data"[0]);
                string tName = tSplit[0];
                txt.font = AssetBundleManager.instance.LoadFontAssetFromMemory("fonts", tName);
                txt.Commit();

                #endregion
            }
        }
        txt.text = LocalizationParsed[type][id];
        txt.text = txt.text.ToUpper();
    }

    public static void SetLocalizedStringRandom(string type, tk2dTextMesh txt)
    {
        if (LANGUAGE != "en")
        {
            LocalizedText localizedText = txt.GetComponent<LocalizedText>();

            if (localizedText != null && localizedText.linkedText != null)
            {
                txt.renderer.enabled = false;

                localizedText.linkedText.text = LocalizationParsed[type][UnityEngine.Random.Range(0, LocalizationParsed[type].Count)];
                localizedText.linkedText.text = localizedText.linkedText.text.ToUpper();
                localizedText.linkedText.gameObject.SetActive(true);
                return;
            }
            else
            {
                #region OLD WAY

                string[] tSplit = txt.font.name.Split(" data"[0]);
                string tName = tSplit[0];
                txt.font = AssetBundleManager.instance.LoadFontAssetFromMemory("fonts", tName);
                txt.Commit();

                #endregion
            }
        }
        txt.text = LocalizationParsed[type][UnityEngine.Random.Range(0, LocalizationParsed[type].Count)];
        txt.text = txt.text.ToUpper();
    }

    public static string GetLocalizedString(string type, string id)
    {
        if (LocalizationParsed[type][id] == null)
            return string.Empty;

        return LocalizationParsed[type][id];
    }

    public static string GetLocalizedStringRandom(string type)
    {
        return LocalizationParsed[type][UnityEngine.Random.Range(0, LocalizationParsed[type].Count)];
    }

    public static bool IsSecondaryCharacter(string character)
    {
        foreach (string c in MinorAvailableCharacters)
        {
            if (c == character)
            {
                return true;
            }
        }

        return false;
    }

    public static string[] GetItemManifest(string type, string category)
    {
        JSONArray array = ItemManifestParsed[type][category].AsArray;
        string[] items = new string[array.Count];
        int index = 0;

        foreach (JSONNode node in array)
        {
            items[index] = node.Value;
            index++;
        }

        return items;
    }

    public static List<string> GetDefaultItems()
    {
        JSONArray array = UnlockManifestParsed["Default"].AsArray;
        string[] items = new string[array.Count];
        int index = 0;

        foreach (JSONNode node in array)
        {
            items[index] = node.Value;
            index++;
        }

        return items.ToList();
    }

    public static List<string> GetScannedItems(string type, string zapcode)
    {
        JSONArray array = UnlockManifestParsed[type]["Scans"][zapcode].AsArray;
        string[] items = new string[array.Count];
        int index = 0;

        foreach (JSONNode node in array)
        {
            items[index] = node.Value;
            index++;
        }

        return items.ToList();
    }

    public static List<string> GetUnlockedItems(string type, int level)
    {
        JSONArray array = UnlockManifestParsed[type]["Levels"][level.ToString()].AsArray;
        string[] items = new string[array.Count];
        int index = 0;

        foreach (JSONNode node in array)
        {
            items[index] = node.Value;
            index++;
        }

        return items.ToList();
    }

    private void Start()
	{
        #region Localytics & Debug/Release Settings
        DontDestroyOnLoad(gameObject);

        GenerateColors();
        GenerateCodes();
        GeneratePitches();

        if (Application.platform == RuntimePlatform.Android)
        {
            LANGUAGE = Android_GetSystemLanguageShort();
            DIALECT = Android_GetSystemLanguage();
        }
        else
        {
            LANGUAGE = "en";
            DIALECT = "en";
        }
        
        switch (DIALECT)
        {
            case "es-US":
                LANGUAGE = "es-MX";
                break;
            case "es-MX":
                LANGUAGE = "es-MX";
                break;
            case "pt":
                LANGUAGE = "pt-BR";
                break;
            case "pt-BR":
                LANGUAGE = "pt-BR";
                break;
            case "pt-PT":
                LANGUAGE = "pt";
                break;
        }

        print(LANGUAGE + "/" + DIALECT);
        if (Resources.Load("Localization/" + LANGUAGE + "_strings") == null)
        {
            LANGUAGE = "en";
        }
        
        TextAsset localizationFile = Resources.Load("Localization/" + LANGUAGE + "_strings") as TextAsset;
        LocalizationParsed = JSON.Parse(localizationFile.text);

        TextAsset itemJSON = Resources.Load("Manifests/ItemManifest") as TextAsset;
        ItemManifestParsed = JSON.Parse(itemJSON.text);

        TextAsset ponyJSON = Resources.Load("Manifests/UnlockManifest") as TextAsset;
        UnlockManifestParsed = JSON.Parse(ponyJSON.text);

        GenerateMaxLevels();

        Localytics.init(LocalyticsReleaseKey);

        Localytics.setCustomerId(SystemInfo.deviceUniqueIdentifier);
        Localytics.startSession();

        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            ReleaseBuild = false;
            DebugBuild = true;

            DisableTutorials = true;
        }
        else
        {
            ReleaseBuild = true;
            DebugBuild = false;

            DisableTutorials = false;
        }

        #endregion

        Splash.SetActive(true);
        Handheld.PlayFullScreenMovie("Videos/RalreliaSplash.mp4", Color.black, FullScreenMovieControlMode.Hidden, FullScreenMovieScalingMode.AspectFill);
        StartCoroutine(DelaySaveGame());
	}

    IEnumerator DelaySaveGame()
    {
        yield return new WaitForSeconds(0.1f);
        tk2dSlicedSprite sprite = Splash.GetComponent<tk2dSlicedSprite>();
        DOTween.ToAlpha(() => sprite.color, x => sprite.color = x, 0f, 0.25f).SetEase(Ease.OutCubic);
        InitializeSaveGame();
    }

    void InitializeSaveGame()
    {
        if (DebugBuild)
        {
            StartCoroutine(CreateNewGame());
        }
        else
        {
            if (PlayerPrefs.HasKey("GameSaved"))
            {
                StartCoroutine(CreateLoadGame());
            }
            else
            {
                StartCoroutine(CreateNewGame());
            }
        }
    }

    void GenerateMaxLevels()
    {
        CharacterMaxLevels = new Dictionary<string, int>();

        foreach (string c in MajorAvailableCharacters)
        {
            CharacterMaxLevels.Add(c, UnlockManifestParsed[c]["Levels"].Count + 1);
        }

        foreach (string c in MinorAvailableCharacters)
        {
            CharacterMaxLevels.Add(c, UnlockManifestParsed[c]["Levels"].Count + 1);
        }
    }

    void GeneratePitches()
    {
        MinorCharacterPitches = new Dictionary<string, float>();
        MinorCharacterFolders = new Dictionary<string, string>();

        MinorCharacterPitches.Add("Blossomforth", 1f);
        MinorCharacterPitches.Add("Buttonbelle", 1f);
        MinorCharacterPitches.Add("CocoPommel", 1.05f);
        MinorCharacterPitches.Add("LilyBlossom", 1.05f);
        MinorCharacterPitches.Add("PrincessCadence", 0.95f);
        MinorCharacterPitches.Add("Trixie", 0.95f);
        MinorCharacterPitches.Add("NurseRedheart", 1.1f);
        MinorCharacterPitches.Add("StarlightGlimmer", 1.1f);
        MinorCharacterPitches.Add("PurseyPink", 0.98f);
        MinorCharacterPitches.Add("FlowerWishes", 0.98f);
        MinorCharacterPitches.Add("AmberWaves", 1f);
        MinorCharacterPitches.Add("Cheerilee", 1f);
        MinorCharacterPitches.Add("CherryBerry", 1.05f);
        MinorCharacterPitches.Add("Coloratura", 1.05f);
        MinorCharacterPitches.Add("JewelJoy", 0.95f);
        MinorCharacterPitches.Add("PhotoFinish", 0.95f);
        MinorCharacterPitches.Add("Pretzel", 0.95f);
        MinorCharacterPitches.Add("PrincessFlurryHeart", 1.1f);
        MinorCharacterPitches.Add("PrincessLuna", 1.1f);
        MinorCharacterPitches.Add("RoyalRibbon", 0.98f);
        MinorCharacterPitches.Add("SapphireShores", 0.98f);
        MinorCharacterPitches.Add("SeaSwirl", 1.02f);
        MinorCharacterPitches.Add("WildFlower", 1.02f);

        MinorCharacterFolders.Add("Blossomforth", "Common");
        MinorCharacterFolders.Add("Buttonbelle", "Common2");
        MinorCharacterFolders.Add("CocoPommel", "Common");
        MinorCharacterFolders.Add("LilyBlossom", "Common2");
        MinorCharacterFolders.Add("PrincessCadence", "Common");
        MinorCharacterFolders.Add("Trixie", "Common2");
        MinorCharacterFolders.Add("NurseRedheart", "Common");
        MinorCharacterFolders.Add("StarlightGlimmer", "Common2");
        MinorCharacterFolders.Add("PurseyPink", "Common");
        MinorCharacterFolders.Add("FlowerWishes", "Common2");
        MinorCharacterFolders.Add("AmberWaves", "Common");
        MinorCharacterFolders.Add("Cheerilee", "Common2");
        MinorCharacterFolders.Add("CherryBerry", "Common");
        MinorCharacterFolders.Add("Coloratura", "Common2");
        MinorCharacterFolders.Add("JewelJoy", "Common");
        MinorCharacterFolders.Add("PhotoFinish", "Common2");
        MinorCharacterFolders.Add("Pretzel", "Common");
        MinorCharacterFolders.Add("PrincessFlurryHeart", "Common2");
        MinorCharacterFolders.Add("PrincessLuna", "Common");
        MinorCharacterFolders.Add("RoyalRibbon", "Common2");
        MinorCharacterFolders.Add("SapphireShores", "Common");
        MinorCharacterFolders.Add("SeaSwirl", "Common2");
        MinorCharacterFolders.Add("WildFlower", "Common");
    }

	void GenerateColors()
	{
		CharacterBGColors = new Dictionary<string, Color>();
		CharacterColors = new Dictionary<string, Color>();
		CharacterSecondaryColors = new Dictionary<string, Color>();
		
		CharacterBGColors.Add("Common", new Color(0.95686275f, 0.7882353f, 0.3882353f, 1f));
		CharacterBGColors.Add("AppleJack", new Color(0.21176471f, 0.65882355f, 0.26666668f, 1f));
		CharacterColors.Add("AppleJack", new Color(0.99215686f, 0.7607843f, 0.42745098f, 1f));
		CharacterSecondaryColors.Add("AppleJack", new Color(0.9490196f, 0.41960785f, 0.05882353f, 1f));
		
		CharacterBGColors.Add("RainbowDash", new Color(0.7254902f, 0.14901961f, 0.42745098f, 1f));
		CharacterColors.Add("RainbowDash", new Color(0.627451f, 0.85882354f, 0.96862745f, 1f));
		CharacterSecondaryColors.Add("RainbowDash", new Color(0.15686275f, 0.5294118f, 0.69803923f, 1f));
		
		CharacterBGColors.Add("TwilightSparkle", new Color(0.94509804f, 0.3647059f, 0.61960787f, 1f));
		CharacterColors.Add("TwilightSparkle", new Color(0.78431374f, 0.627451f, 0.79607844f, 1f));
		CharacterSecondaryColors.Add("TwilightSparkle", new Color(0.5372549f, 0.34117648f, 0.54901963f, 1f));
		
		CharacterBGColors.Add("PinkiePie", new Color(0.42745098f, 0.79607844f, 0.96862745f, 1f));
		CharacterColors.Add("PinkiePie", new Color(0.9764706f, 0.76862746f, 0.85882354f, 1f));
		CharacterSecondaryColors.Add("PinkiePie", new Color(0.6666667f, 0.35686275f, 0.5058824f, 1f));
		
		CharacterBGColors.Add("Fluttershy", new Color(0.39607844f, 0.7882353f, 0.78431374f, 1f));
		CharacterColors.Add("Fluttershy", new Color(0.99215686f, 0.9607843f, 0.62352943f, 1f));
		CharacterSecondaryColors.Add("Fluttershy", new Color(0.9764706f, 0.8862745f, 0.20784314f, 1f));
		
		CharacterBGColors.Add("Rarity", new Color(0.13725491f, 0.5529412f, 0.7254902f, 1f));
		CharacterColors.Add("Rarity", new Color(0.92156863f, 0.93333334f, 0.9490196f, 1f));
		CharacterSecondaryColors.Add("Rarity", new Color(0.4392157f, 0.56078434f, 0.6f, 1f));
		
		CharacterBGColors.Add("Blossomforth", new Color(0.96862745f, 0.94509804f, 0.26666668f, 1f));
		CharacterColors.Add("Blossomforth", new Color(0.9647059f, 0.9490196f, 0.9411765f, 1f));
		CharacterSecondaryColors.Add("Blossomforth", new Color(0.9764706f, 0.8862745f, 0.20784314f, 1f));
		
		CharacterBGColors.Add("Buttonbelle", new Color(0.9843137f, 0.9647059f, 0.68235296f, 1f));
		CharacterColors.Add("Buttonbelle", new Color(0.9764706f, 0.84313726f, 0.90588236f, 1f));
		CharacterSecondaryColors.Add("Buttonbelle", new Color(0.70980394f, 0.44313726f, 0.5647059f, 1f));

		CharacterBGColors.Add("CocoPommel", new Color(0.9529412f, 0.42352942f, 0.4509804f, 1f));
		CharacterColors.Add("CocoPommel", new Color(0.9764706f, 0.9607843f, 0.88235295f, 1f));
		CharacterSecondaryColors.Add("CocoPommel", new Color(0.69803923f, 0.6431373f, 0.49019608f, 1f));

		CharacterBGColors.Add("LilyBlossom", new Color(0.8352941f, 0.28627452f, 0.5568628f, 1f));
		CharacterColors.Add("LilyBlossom", new Color(0.7254902f, 0.7529412f, 0.8666667f, 1f));
		CharacterSecondaryColors.Add("LilyBlossom", new Color(0.27450982f, 0.33333334f, 0.5372549f, 1f));
		
		CharacterBGColors.Add("PrincessCadence", new Color(0.25882354f, 0.75686276f, 0.76862746f, 1f));
		CharacterColors.Add("PrincessCadence", new Color(0.96862745f, 0.76862746f, 0.85882354f, 1f));
		CharacterSecondaryColors.Add("PrincessCadence", new Color(0.6666667f, 0.35686275f, 0.5058824f, 1f));
		
		CharacterBGColors.Add("PrincessCelestia", new Color(0.52156866f, 0.63529414f, 0.8352941f, 1f));
		CharacterColors.Add("PrincessCelestia", new Color(0.9764706f, 0.96862745f, 0.9764706f, 1f));
		CharacterSecondaryColors.Add("PrincessCelestia", new Color(0.99215686f, 0.77254903f, 0.5254902f, 1f));
		
		CharacterBGColors.Add("Trixie", new Color(0.105882354f, 0.5176471f, 0.7529412f, 1f));
		CharacterColors.Add("Trixie", new Color(0.40784314f, 0.654902f, 0.85882354f, 1f));
		CharacterSecondaryColors.Add("Trixie", new Color(0.06666667f, 0.3529412f, 0.50980395f, 1f));
		
		CharacterBGColors.Add("NurseRedheart", new Color(0.4117647f, 0.78431374f, 0.7764706f, 1f));
		CharacterColors.Add("NurseRedheart", new Color(0.9764706f, 0.9764706f, 0.9764706f, 1f));
		CharacterSecondaryColors.Add("NurseRedheart", new Color(0.972549f, 0.6745098f, 0.7019608f, 1f));
		
		CharacterBGColors.Add("StarlightGlimmer", new Color(0.4117647f, 0.72156864f, 0.72156864f, 1f));
		CharacterColors.Add("StarlightGlimmer", new Color(0.9098039f, 0.7764706f, 0.972549f, 1f));
		CharacterSecondaryColors.Add("StarlightGlimmer", new Color(0.7137255f, 0.57254905f, 0.8392157f, 1f));
		
		CharacterBGColors.Add("PurseyPink", new Color(0.98039216f, 0.47843137f, 0.30588236f, 1f));
		CharacterColors.Add("PurseyPink", new Color(1f, 0.92156863f, 0.5411765f, 1f));
		CharacterSecondaryColors.Add("PurseyPink", new Color(0.8666667f, 0.67058825f, 0.12156863f, 1f));
		
		CharacterBGColors.Add("FlowerWishes", new Color(0.03529412f, 0.5176471f, 0.27450982f, 1f));
		CharacterColors.Add("FlowerWishes", new Color(0.99607843f, 0.65882355f, 1f, 1f));
		CharacterSecondaryColors.Add("FlowerWishes", new Color(0.9764706f, 0.3137255f, 0.9137255f, 1f));

        CharacterBGColors.Add("AmberWaves", new Color(0.18431373f, 0.6745098f, 0.95686275f, 1f));
        CharacterColors.Add("AmberWaves", new Color(0.77254903f, 0.7058824f, 0.9529412f, 1f));
        CharacterSecondaryColors.Add("AmberWaves", new Color(0.6f, 0.5176471f, 0.9098039f, 1f));
        
        CharacterBGColors.Add("Cheerilee", new Color(0.99215686f, 0.64705884f, 0.16862746f, 1f));
        CharacterColors.Add("Cheerilee", new Color(0.7372549f, 0.36862746f, 0.5764706f, 1f));
        CharacterSecondaryColors.Add("Cheerilee", new Color(0.6392157f, 0.19215687f, 0.4627451f, 1f));
        
        CharacterBGColors.Add("CherryBerry", new Color(0.73333335f, 0.92941177f, 0.4117647f, 1f));
        CharacterColors.Add("CherryBerry", new Color(0.92156863f, 0.5568628f, 0.7294118f, 1f));
        CharacterSecondaryColors.Add("CherryBerry", new Color(0.6313726f, 0.2784314f, 0.4627451f, 1f));
        
        CharacterBGColors.Add("Coloratura", new Color(0.09803922f, 0.4862745f, 0.45490196f, 1f));
        CharacterColors.Add("Coloratura", new Color(0.8627451f, 0.9490196f, 0.9098039f, 1f));
        CharacterSecondaryColors.Add("Coloratura", new Color(0.5921569f, 0.7058824f, 0.69411767f, 1f));
        
        CharacterBGColors.Add("JewelJoy", new Color(0.99607843f, 0.85882354f, 0.2f, 1f));
        CharacterColors.Add("JewelJoy", new Color(0.68235296f, 0.93333334f, 0.96862745f, 1f));
        CharacterSecondaryColors.Add("JewelJoy", new Color(0.3764706f, 0.7372549f, 0.85882354f, 1f));
        
        CharacterBGColors.Add("PhotoFinish", new Color(0.28235295f, 0.28235295f, 0.28235295f, 1f));
        CharacterColors.Add("PhotoFinish", new Color(0.69411767f, 0.90588236f, 0.9764706f, 1f));
        CharacterSecondaryColors.Add("PhotoFinish", new Color(0.30980393f, 0.6862745f, 0.9882353f, 1f));
        
        CharacterBGColors.Add("Pretzel", new Color(0.9254902f, 0.2627451f, 0.23921569f, 1f));
        CharacterColors.Add("Pretzel", new Color(0.94509804f, 0.69803923f, 0.35686275f, 1f));
        CharacterSecondaryColors.Add("Pretzel", new Color(0.8117647f, 0.43529412f, 0.28235295f, 1f));
        
        CharacterBGColors.Add("PrincessFlurryHeart", new Color(0.34509805f, 0.99607843f, 0.81960785f, 1f));
        CharacterColors.Add("PrincessFlurryHeart", new Color(0.99607843f, 0.9490196f, 0.9882353f, 1f));
        CharacterSecondaryColors.Add("PrincessFlurryHeart", new Color(0.9529412f, 0.6784314f, 0.8f, 1f));
        
        CharacterBGColors.Add("PrincessLuna", new Color(0f, 0f, 0f, 1f));
        CharacterColors.Add("PrincessLuna", new Color(0.21960784f, 0.25490198f, 0.4745098f, 1f));
        CharacterSecondaryColors.Add("PrincessLuna", new Color(0f, 0f, 0f, 1f));
        
        CharacterBGColors.Add("RoyalRibbon", new Color(0.6627451f, 0.28235295f, 0.7019608f, 1f));
        CharacterColors.Add("RoyalRibbon", new Color(0.98039216f, 0.6901961f, 0.7882353f, 1f));
        CharacterSecondaryColors.Add("RoyalRibbon", new Color(0.8509804f, 0.46666667f, 0.654902f, 1f));
        
        CharacterBGColors.Add("SapphireShores", new Color(0.09411765f, 0.654902f, 0.4862745f, 1f));
        CharacterColors.Add("SapphireShores", new Color(0.972549f, 0.94509804f, 0.76862746f, 1f));
        CharacterSecondaryColors.Add("SapphireShores", new Color(0.6627451f, 0.56078434f, 0.37254903f, 1f));
        
        CharacterBGColors.Add("SeaSwirl", new Color(0.99215686f, 0.49411765f, 0.8235294f, 1f));
        CharacterColors.Add("SeaSwirl", new Color(0.9411765f, 0.78431374f, 0.9843137f, 1f));
        CharacterSecondaryColors.Add("SeaSwirl", new Color(0.7372549f, 0.47843137f, 0.8509804f, 1f));
        
        CharacterBGColors.Add("WildFlower", new Color(0.43137255f, 0.8235294f, 0.90588236f, 1f));
        CharacterColors.Add("WildFlower", new Color(0.92941177f, 0.68235296f, 0.80784315f, 1f));
        CharacterSecondaryColors.Add("WildFlower", new Color(0.8627451f, 0.4509804f, 0.67058825f, 1f));
	}
	
	void GenerateCodes()
	{
		CharacterNamesByCode = new Dictionary<long, string>();
		
		CharacterNamesByCode.Add(14232786, "RainbowDash");
		CharacterNamesByCode.Add(15660221, "RainbowDash");
		CharacterNamesByCode.Add(13849771, "RainbowDash");
		CharacterNamesByCode.Add(14115995, "AppleJack");
		CharacterNamesByCode.Add(9624813, "PinkiePie");
		CharacterNamesByCode.Add(24568989, "PinkiePie");
		CharacterNamesByCode.Add(31028410, "Rarity");
		CharacterNamesByCode.Add(32152805, "Rarity");
		CharacterNamesByCode.Add(27053260, "Rarity");
		CharacterNamesByCode.Add(16207051, "Fluttershy");
		CharacterNamesByCode.Add(11226315, "TwilightSparkle");
		CharacterNamesByCode.Add(20292758, "StarlightGlimmer");
		CharacterNamesByCode.Add(20143339, "Blossomforth");
		CharacterNamesByCode.Add(10120409, "LilyBlossom");
		CharacterNamesByCode.Add(24798361, "Buttonbelle");
		CharacterNamesByCode.Add(22695113, "Trixie");
		CharacterNamesByCode.Add(21984443, "CocoPommel");
		CharacterNamesByCode.Add(10261668, "NurseRedheart");

        CharacterNamesByCode_Season2 = new Dictionary<long, string>();

        CharacterNamesByCode_Season2.Add(47037686, "Fluttershy");
        CharacterNamesByCode_Season2.Add(47150267, "AppleJack");
        CharacterNamesByCode_Season2.Add(49734813, "StarlightGlimmer");
        CharacterNamesByCode_Season2.Add(48866454, "RainbowDash");
        CharacterNamesByCode_Season2.Add(40162476, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(45309163, "Rarity");
        CharacterNamesByCode_Season2.Add(40807637, "PurseyPink");
        CharacterNamesByCode_Season2.Add(49124518, "PinkiePie");
        CharacterNamesByCode_Season2.Add(39271667, "FlowerWishes");
        CharacterNamesByCode_Season2.Add(47631565, "AppleJack");
        CharacterNamesByCode_Season2.Add(39417018, "CocoPommel");
        CharacterNamesByCode_Season2.Add(41100435, "RainbowDash");
        CharacterNamesByCode_Season2.Add(48018612, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(39566583, "PrincessCelestia");
        CharacterNamesByCode_Season2.Add(43859186, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(41508074, "AppleJack");
        CharacterNamesByCode_Season2.Add(44459161, "Fluttershy");
        CharacterNamesByCode_Season2.Add(43218107, "RainbowDash");
        CharacterNamesByCode_Season2.Add(49468589, "PinkiePie");
        CharacterNamesByCode_Season2.Add(41653415, "AppleJack");
        CharacterNamesByCode_Season2.Add(47078249, "Rarity");
        CharacterNamesByCode_Season2.Add(46961444, "Fluttershy");
        CharacterNamesByCode_Season2.Add(49181497, "PinkiePie");
        CharacterNamesByCode_Season2.Add(28744933, "PrincessCadence");
        CharacterNamesByCode_Season2.Add(41218876, "PinkiePie");
        CharacterNamesByCode_Season2.Add(41597813, "Fluttershy");
        CharacterNamesByCode_Season2.Add(39115628, "Coloratura");
        CharacterNamesByCode_Season2.Add(40717130, "StarlightGlimmer");
        CharacterNamesByCode_Season2.Add(40467322, "RainbowDash");
        CharacterNamesByCode_Season2.Add(43412313, "CherryBerry");
        CharacterNamesByCode_Season2.Add(44905266, "Pretzel");
        CharacterNamesByCode_Season2.Add(40612663, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(48077670, "SeaSwirl");
        CharacterNamesByCode_Season2.Add(46820185, "JewelJoy");
        CharacterNamesByCode_Season2.Add(49068916, "AppleJack");
        CharacterNamesByCode_Season2.Add(31929139, "WildFlower");
        CharacterNamesByCode_Season2.Add(26858286, "Fluttershy");
        CharacterNamesByCode_Season2.Add(11311972, "PinkiePie");
        CharacterNamesByCode_Season2.Add(26712935, "Rarity");
        CharacterNamesByCode_Season2.Add(22270767, "RainbowDash");
        CharacterNamesByCode_Season2.Add(16034644, "Cheerilee");
        CharacterNamesByCode_Season2.Add(10337142, "AppleJack");
        CharacterNamesByCode_Season2.Add(28816183, "Fluttershy");
        CharacterNamesByCode_Season2.Add(29045555, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(13794169, "Rarity");
        CharacterNamesByCode_Season2.Add(21912425, "PinkiePie");
        CharacterNamesByCode_Season2.Add(47860937, "PinkiePie");
        CharacterNamesByCode_Season2.Add(49241323, "Fluttershy");
        CharacterNamesByCode_Season2.Add(15166299, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(24015673, "Rarity");
        CharacterNamesByCode_Season2.Add(30120807, "PrincessLuna");
        CharacterNamesByCode_Season2.Add(11787119, "PrincessCadence");
        CharacterNamesByCode_Season2.Add(13450098, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(21795620, "PrincessCelestia");
        CharacterNamesByCode_Season2.Add(19739442, "SapphireShores");
        CharacterNamesByCode_Season2.Add(29215566, "StarlightGlimmer");
        CharacterNamesByCode_Season2.Add(31177975, "PhotoFinish");
        CharacterNamesByCode_Season2.Add(27909358, "RoyalRibbon");
        CharacterNamesByCode_Season2.Add(20522130, "PinkiePie");
        CharacterNamesByCode_Season2.Add(28255379, "RainbowDash");
        CharacterNamesByCode_Season2.Add(13298909, "TwilightSparkle");
        CharacterNamesByCode_Season2.Add(30883059, "PrincessFlurryHeart");
        CharacterNamesByCode_Season2.Add(40541413, "PrincessCadence");
        CharacterNamesByCode_Season2.Add(38509415, "NurseRedheart");

        CharacterNamesBySpecialCode = new Dictionary<long, string>();
        CharacterNamesBySpecialCode.Add(41278702, "PinkiePie");
        CharacterNamesBySpecialCode_Season2 = new Dictionary<long, string>();
        CharacterNamesBySpecialCode_Season2.Add(21871862, "PrincessCelestia");
        CharacterNamesBySpecialCode_Season2.Add(13556973, "PrincessCelestia");
        CharacterNamesBySpecialCode_Season2.Add(10378473, "PrincessCelestia");
        CharacterNamesBySpecialCode_Season2.Add(27759783, "PrincessCelestia");
        CharacterNamesBySpecialCode_Season2.Add(19293337, "PrincessCelestia");
        CharacterNamesBySpecialCode_Season2.Add(23700630, "PrincessCelestia");
        CharacterNamesBySpecialCode_Season2.Add(9891037, "PrincessCelestia");
        CharacterNamesBySpecialCode_Season2.Add(11728061, "Rarity");
        CharacterNamesBySpecialCode_Season2.Add(12369140, "Rarity");
        CharacterNamesBySpecialCode_Season2.Add(29156508, "Rarity");
        CharacterNamesBySpecialCode_Season2.Add(20409563, "Rarity");
        CharacterNamesBySpecialCode_Season2.Add(31773868, "PinkiePie");

        ItemSetsByItemName = new Dictionary<string, string>();

        ItemSetsByItemName.Add("PrincessCelestia_Food-04", "Castle");
        ItemSetsByItemName.Add("PrincessCelestia_Food-05", "Castle");
        ItemSetsByItemName.Add("PrincessCelestia_Drinks-04", "Castle");
        ItemSetsByItemName.Add("PrincessCelestia_Drinks-05", "Castle");
        ItemSetsByItemName.Add("PrincessCelestia_Favors-06", "Castle");
        ItemSetsByItemName.Add("PrincessCelestia_Favors-07", "Castle");
        ItemSetsByItemName.Add("PrincessCelestia_Favors-08", "Castle");

        ItemSetsByItemName.Add("Rarity_Drinks-04", "House");
        ItemSetsByItemName.Add("Rarity_Favors-06", "House");
        ItemSetsByItemName.Add("Rarity_Favors-07", "House");
        ItemSetsByItemName.Add("Rarity_Favors-08", "House");

        ItemSetsByItemName.Add("PinkiePie_Favors-06", "Cake");
        ItemSetsByItemName.Add("PinkiePie_Favors-07", "Scooter");
    }
	
	public static string GetCorrectedPonyName(string ponyName)
	{
		switch (ponyName)
		{
		case "PrincessCadence":
			ponyName = "PrincessCadance";
			break;
		case "AppleJack":
			ponyName = "Applejack";
			break;
		case "CocoPommel":
			ponyName = "MissPommel";
			break;
		case "JewelJoy":
			ponyName = "SapphireJoy";
			break;
		case "WildFlower":
			ponyName = "MeadowFlower";
			break;
		}
		
		return ponyName;
	}

	public IEnumerator CreateNewGame()
	{
        InitController.instance.loadbar.SetBar(0);
        yield return new WaitForEndOfFrame();
		yield return StartCoroutine(NewGame());
        Continue();
    }

    public IEnumerator CreateLoadGame()
    {
        InitController.instance.loadbar.SetBar(0);
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(NewGame(true));
        Continue();
    }

    private void Continue()
    {
        InitController.instance.CheckAssets();
    }

	public static void UnlockAllPonies(int unlock)
	{
		foreach (string c in MajorAvailableCharacters)
		{
			PlayerPrefs.SetInt(c + "-Unlocked", unlock);
		}
		
		foreach (string c in MinorAvailableCharacters)
		{
			PlayerPrefs.SetInt(c + "-Unlocked", unlock);
		}
	}

	public static void UnlockAllItems(int unlock)
	{
		List<string> DefaultItems = GetDefaultItems();

		for (int h = 0; h < ItemManifestParsed.Count; h++)
		{
			JSONArray array = ItemManifestParsed[h].AsArray;

			for (int i = 0; i < ItemManifestParsed[h].Count; i++)
			{
				JSONArray array2 = ItemManifestParsed[h][i].AsArray;
				
				foreach (JSONNode j in array2)
				{
					PlayerPrefs.SetInt(j.Value + "-Seen", unlock);
					PlayerPrefs.SetInt(j.Value + "-Unlocked", unlock);

					if (DefaultItems.Contains(j.Value))
					{
						PlayerPrefs.SetInt(j.Value + "-Unlocked", 1);
						print("Unlocked Default Item: " + j.Value);
					}
				}
			}
		}
	}
	
	public static int GetTotalPoniesUnlocked()
	{
		int total = 0;
		
		foreach (string c in MajorAvailableCharacters)
		{
			if (GetPonyUnlocked(c))
			{
				total++;
			}
		}
		
		foreach (string m in MinorAvailableCharacters)
		{
			if (GetPonyUnlocked(m))
			{
				total++;
			}
		}
		
		return total;
	}
	
	public static float GetTotalItemsUnlocked()
	{
		int totalSeen = 0;
		int total = 0;
		
		for (int k = 0; k < ItemManifestParsed.Count; k++)
		{
			JSONArray array = ItemManifestParsed[k].AsArray;

			for (int e = 0; e < ItemManifestParsed[k].Count; e++)
			{
				JSONArray array2 = ItemManifestParsed[k][e].AsArray;
				
				foreach (JSONNode i in array2)
				{
					if (PlayerPrefs.GetInt(i.Value + "-Seen") >= 1)
					{
						totalSeen++;
					}
					
					total++;
				}
			}
		}
		
		return (float)totalSeen / (float)total;
	}
	
	private IEnumerator CreateItems(bool load = false)
	{
        List<string> DefaultItems = GetDefaultItems();
		List<string> RetroactiveItems = new List<string>();
        
        foreach (string c in MajorAvailableCharacters)
        {
            for (int i = 0; i <= GetPonyLevel(c); i++)
            {
                List<string> addItems = GetUnlockedItems(c, i);
                foreach(var item in addItems)
				{
					RetroactiveItems.Add(item);
				}
            }
        }

        foreach (string c in MinorAvailableCharacters)
        {
            for (int i = 0; i <= GetPonyLevel(c); i++)
            {
				List<string> addItems = GetUnlockedItems(c, i);
				foreach(var item in addItems)
				{
					RetroactiveItems.Add(item);
				}
            }
        }

        for (int k = 0; k < ItemManifestParsed.Count; k++)
        {
            JSONArray array = ItemManifestParsed[k].AsArray;
            int CurrentInsideItem = 0;
            int TotalInsideItems = ItemManifestParsed[k].Count;
            float BarSectionSize = (1f / (float)TotalItems);

            for (int i = 0; i < ItemManifestParsed[k].Count; i++)
            {
                JSONArray array2 = ItemManifestParsed[k][i].AsArray;
                int CurrentInsideItem2 = 0;
                int TotalInsideItems2 = ItemManifestParsed[k][i].Count;
                float BarSectionSize2 = (1f / (float)TotalInsideItems) * BarSectionSize;

                foreach (JSONNode j in array2)
                {
                    if (!PlayerPrefs.HasKey(j.Value + "-Seen"))
                    {
                        PlayerPrefs.SetInt(j.Value + "-Seen", 0);
                        print("Created Item: " + j.Value);
                    }
					
                    if (!PlayerPrefs.HasKey(j.Value + "-Unlocked"))
                    {
                        PlayerPrefs.SetInt(j.Value + "-Unlocked", 0);
                        print("Created Item Unlock: " + j.Value);
                    }

                    if (PlayerPrefs.GetInt(j.Value + "-Seen") > 0 && (PlayerPrefs.GetInt(j.Value + "-Unlocked") < 1))
                    {
                        PlayerPrefs.SetInt(j.Value + "-Unlocked", 1);
                        print("Unlocked Previously Seen Item: " + j.Value);
                    }

                    if (RetroactiveItems.Contains(j.Value) && (PlayerPrefs.GetInt(j.Value + "-Unlocked") < 1))
                    {
                        PlayerPrefs.SetInt(j.Value + "-Unlocked", 1);
                        print("Unlocked Retroactive Item: " + j.Value);
                    }

					if (DefaultItems.Contains(j.Value) && (PlayerPrefs.GetInt(j.Value + "-Unlocked") < 1))
					{
						PlayerPrefs.SetInt(j.Value + "-Unlocked", 1);
						print("Unlocked Default Item: " + j.Value);
					}

                    CurrentInsideItem2 ++;
                    UpdateLoadBar((((float)CurrentItem / (float)TotalItems) + (((float)CurrentInsideItem / (float)TotalInsideItems) * (float)BarSectionSize) + (((float)CurrentInsideItem2 / (float)TotalInsideItems2) * (float)BarSectionSize2)), load);
                    yield return new WaitForEndOfFrame();
                }

                CurrentInsideItem ++;
                UpdateLoadBar((((float)CurrentItem / (float)TotalItems) + (((float)CurrentInsideItem / (float)TotalInsideItems) * (float)BarSectionSize)), load);
                yield return new WaitForEndOfFrame();
            }

            CurrentItem ++;
            UpdateLoadBar(((float)CurrentItem / (float)TotalItems), load);
            yield return new WaitForEndOfFrame();
        }
	}
	
	void UpdateLoadBar(float percent, bool load = false)
	{
        percent *= 0.5f;
		InitController.instance.loadbar.SetBar(percent);
		InitController.instance.UpdateText(Mathf.Round(percent * 100f) + "%");
	}
	
	public IEnumerator NewGame(bool load = false)
	{
        CurrentItem = 0;
		TotalItems = MajorAvailableCharacters.Length + MinorAvailableCharacters.Length + ItemManifestParsed.Count;
        UpdateLoadBar(0, load);
        yield return new WaitForEndOfFrame();
        
        if (!load)
        {
            PlayerPrefs.DeleteAll();
        }
        
        foreach (string c in MajorAvailableCharacters)
		{
			if (!PlayerPrefs.HasKey(c + "-Unlocked"))
			{
				PlayerPrefs.SetInt(c + "-Unlocked", 0);
				PlayerPrefs.SetInt(c + "-Level", 1);
				PlayerPrefs.SetFloat(c + "-XP", 0);
				print("Created Pony: " + c);
			}
			else
			{
				if (PlayerPrefs.GetInt(c + "-Level") >= CharacterMaxLevels[c])
				{
					print("Reduced " + c + " Level back down to " + CharacterMaxLevels[c]);
					PlayerPrefs.SetInt(c + "-Level", CharacterMaxLevels[c]);
					PlayerPrefs.SetFloat(c + "-XP", 0);
				}
			}
            CurrentItem ++;
            UpdateLoadBar(((float)CurrentItem / (float)TotalItems), load);
            yield return new WaitForEndOfFrame();
		}
		
		foreach (string c in MinorAvailableCharacters)
		{
			if (!PlayerPrefs.HasKey(c + "-Unlocked"))
			{
				PlayerPrefs.SetInt(c + "-Unlocked", 0);
				PlayerPrefs.SetInt(c + "-Level", 1);
				PlayerPrefs.SetFloat(c + "-XP", 0);
				print("Created Pony: " + c);
			}
			else
			{
				if (PlayerPrefs.GetInt(c + "-Level") >= CharacterMaxLevels[c])
				{
					print("Reduced " + c + " Level back down to " + CharacterMaxLevels[c]);
					PlayerPrefs.SetInt(c + "-Level", CharacterMaxLevels[c]);
					PlayerPrefs.SetFloat(c + "-XP", 0);
				}
			}
            CurrentItem ++;
            UpdateLoadBar(((float)CurrentItem / (float)TotalItems), load);
            yield return new WaitForEndOfFrame();
		}

        yield return StartCoroutine(CreateItems(load));
		
		if (!PlayerPrefs.HasKey("Invites"))
		{
			PlayerPrefsX.SetStringArray("Invites", (new string[0]));
		}

		if (!PlayerPrefs.HasKey("InvitesS2"))
		{
			PlayerPrefsX.SetStringArray("InvitesS2", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Mail"))
		{
			PlayerPrefsX.SetStringArray("Mail", (new string[0]));
		}

		if (!PlayerPrefs.HasKey("MailS2"))
		{
			PlayerPrefsX.SetStringArray("MailS2", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Tutorials"))
		{
			PlayerPrefsX.SetStringArray("Tutorials", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Party-PartyLocationsVisited"))
		{
			PlayerPrefsX.SetStringArray("Party-PartyLocationsVisited", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Party-CurrentHatsCompletion"))
		{
			PlayerPrefs.SetInt("Party-CurrentHatsCompletion", 0);
		}
		
		if (!PlayerPrefs.HasKey("Party-DidEarnXP"))
		{
			PlayerPrefs.SetInt("Party-DidEarnXP", 0);
		}
		
		if (!PlayerPrefs.HasKey("Party-DidCompleteParty"))
		{
			PlayerPrefs.SetInt("Party-DidCompleteParty", 0);
		}
		
		if (!PlayerPrefs.HasKey("Party-DidUnlockItems"))
		{
			PlayerPrefs.SetInt("Party-DidUnlockItems", 0);
		}
		
		if (!PlayerPrefs.HasKey("Party-FoodItems"))
		{
			PlayerPrefsX.SetStringArray("Party-FoodItems", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Party-DrinkItems"))
		{
			PlayerPrefsX.SetStringArray("Party-DrinkItems", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Party-FavorItems"))
		{
			PlayerPrefsX.SetStringArray("Party-FavorItems", (new string[0]));
		}

		if (!PlayerPrefs.HasKey("Party-PartyLocationsVisited_Season2"))
		{
			PlayerPrefsX.SetStringArray("Party-PartyLocationsVisited_Season2", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Party-CurrentHatsCompletion_Season2"))
		{
			PlayerPrefs.SetInt("Party-CurrentHatsCompletion_Season2", 0);
		}
		
		if (!PlayerPrefs.HasKey("Party-DidEarnXP_Season2"))
		{
			PlayerPrefs.SetInt("Party-DidEarnXP_Season2", 0);
		}
		
		if (!PlayerPrefs.HasKey("Party-DidCompleteParty_Season2"))
		{
			PlayerPrefs.SetInt("Party-DidCompleteParty_Season2", 0);
		}

		
		if (!PlayerPrefs.HasKey("Party-DidUnlockItems_Season2"))
		{
			PlayerPrefs.SetInt("Party-DidUnlockItems_Season2", 0);
		}
		
		if (!PlayerPrefs.HasKey("Party-FoodItems_Season2"))
		{
			PlayerPrefsX.SetStringArray("Party-FoodItems_Season2", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Party-DrinkItems_Season2"))
		{
			PlayerPrefsX.SetStringArray("Party-DrinkItems_Season2", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("Party-FavorItems_Season2"))
		{
			PlayerPrefsX.SetStringArray("Party-FavorItems_Season2", (new string[0]));
		}
		
		if (!PlayerPrefs.HasKey("MailDeliveryDate"))
		{
			PlayerPrefsX.SetLong("MailDeliveryDate", DateTime.Now.ToBinary());
		}
		
		if (!PlayerPrefs.HasKey("InstallDate"))
		{
			PlayerPrefsX.SetLong("InstallDate", DateTime.Now.ToBinary());
		}
		
		if (!PlayerPrefs.HasKey("StarsEarned"))
		{
			PlayerPrefs.SetInt("StarsEarned", 0);
		}
		
		if (!PlayerPrefs.HasKey("GoodiesShake"))
		{
			PlayerPrefs.SetInt("GoodiesShake", 0);
		}
		
		if (!PlayerPrefs.HasKey("FirstMailEarned"))
		{
			PlayerPrefs.SetInt("FirstMailEarned", 0);
		}
		
		if (!PlayerPrefs.HasKey("RevisitMessage"))
		{
			PlayerPrefs.SetInt("RevisitMessage", 0);
		}
		
		if (!PlayerPrefs.HasKey("CurrentGenericGame"))
		{
			PlayerPrefs.SetString("CurrentGenericGame", string.Empty);
		}
		
		if (!PlayerPrefs.HasKey("GameSaved"))
		{
			PlayerPrefs.SetInt("GameSaved", 1);
		}

        UpdateLoadBar(1f, load);
        yield return new WaitForEndOfFrame();
	}
	
	public static string GetCurrentGenericGame()
	{
		string playLocation = "Generic-Game";

		return playLocation;
	}

    public static string[] GetMail(string mail)
    {
        if (PlayerPrefs.HasKey(mail))
        {
            string[] split = PlayerPrefs.GetString(mail).Split("-"[0]);

            return new string[] { split[0], string.Join("-", split, 1, split.Length - 2), split[split.Length - 1] };
        }

        print("Could not find mail: " + mail);

        return new string[]{ string.Empty, string.Empty, string.Empty };
    }

    public static int GetTotalMail()
    {
        return PlayerPrefsX.GetStringArray("Mail").Length;
    }

    public static int GetTotalMail_Season2()
    {
        return PlayerPrefsX.GetStringArray("MailS2").Length;
    }
    
    public static string[] GetInvite(string date)
    {
        if (PlayerPrefs.HasKey("Invite-" + date))
        {
            return PlayerPrefs.GetString("Invite-" + date).Split("-"[0]);
        }

        print("Could not find invite at date: " + date);

        return new string[] { string.Empty, "0" };
    }

    public static string[] GetInvite_Season2(string date)
    {
        if (PlayerPrefs.HasKey("InviteS2-" + date))
        {
            return PlayerPrefs.GetString("InviteS2-" + date).Split("-"[0]);
        }

        print("Could not find invite Season 2 at date: " + date);

        return new string[] { string.Empty, "0" };
    }

    public static bool CheckInvite(int days)
    {
        string date = DateTime.Now.AddDays(days).ToShortDateString();

        if (PlayerPrefs.HasKey("Invite-" + date))
        {
            print("Found Invite at date: " + date);
            return true;
        }

        print("No invite at date: " + date);
        return false;
    }

    public static bool CheckInvite_Season2(int days)
    {
        string date = DateTime.Now.AddDays(days).ToShortDateString();

        if (PlayerPrefs.HasKey("InviteS2-" + date))
        {
            print("Found Invite Season 2 at date: " + date);
            return true;
        }

        print("No invite Season 2 at date: " + date);
        return false;
    }

	public static bool GetItemUnlocked(string item)
    {
		if (PlayerPrefs.HasKey(item + "-Unlocked"))
		{
			return PlayerPrefs.GetInt(item + "-Unlocked") < 1 ? false : true;
		}

        print("Could not find unlocked item: " + item);

        return false;
    }
	
	public static int GetItemSeen(string item)
	{
		if (PlayerPrefs.HasKey(item + "-Seen"))
		{
			return PlayerPrefs.GetInt(item + "-Seen");
		}

        print("Could not find seen item: " + item);

		return 0;
	}

    public static int GetCodeSeason(long code)
    {
        if (CharacterNamesByCode_Season2.ContainsKey(code))
        {
            return 2;
        }
        else if (CharacterNamesBySpecialCode_Season2.ContainsKey(code))
        {
            return 2;
        }
        else if (CharacterNamesByCode.ContainsKey(code))
        {
            return 1;
        }
        else if (CharacterNamesBySpecialCode.ContainsKey(code))
        {
            return 1;
        }
        else
        {
            return 1;
        }
    }
	
	public static string GetCode(long code)
	{
        if (CharacterNamesByCode_Season2.ContainsKey(code))
        {
            return CharacterNamesByCode_Season2[code];
        }
        else if (CharacterNamesBySpecialCode_Season2.ContainsKey(code))
        {
            return CharacterNamesBySpecialCode_Season2[code];
        }
        else if (CharacterNamesByCode.ContainsKey(code))
		{
			return CharacterNamesByCode[code];
		}
		else if (CharacterNamesBySpecialCode.ContainsKey(code))
		{
			return CharacterNamesBySpecialCode[code];
		}
		else
		{
			return string.Empty;
		}
	}
	
	public static string GetSpecialItemSet(string itemName)
	{
		if (ItemSetsByItemName.ContainsKey(itemName))
		{
			return ItemSetsByItemName[itemName];
		}
		
		return string.Empty;
	}
	
	public static bool CheckSpecialItem(string itemName)
	{
		if (ItemSetsByItemName.ContainsKey(itemName))
		{
			return true;
		}
		
		return false;
	}
	
	public static bool GetPonyUnlocked(string character)
	{
		if (PlayerPrefs.HasKey(character + "-Unlocked"))
		{
			return PlayerPrefs.GetInt(character + "-Unlocked") == 1;
		}

        print("Could not find pony unlocked: " + character);

        return false;
	}
	
	public static int GetPonyLevel(string character)
	{
		if (PlayerPrefs.HasKey(character + "-Level"))
		{
			return PlayerPrefs.GetInt(character + "-Level");
		}

        print("Could not find pony level: " + character);

        return 1;
    }

    public static float GetPonyXP(string character)
    {
        if (PlayerPrefs.HasKey(character + "-XP"))
        {
            return PlayerPrefs.GetFloat(character + "-XP");
        }

        print("Could not find pony xp: " + character);

        return 0f;
    }

    public static bool GetRevisitMessage()
    {
        if (PlayerPrefs.HasKey("RevisitMessage"))
        {
            return PlayerPrefs.GetInt("RevisitMessage") == 1;
        }

        return false;
    }

    public static bool GetFirstMailEarned()
    {
        if (PlayerPrefs.HasKey("FirstMailEarned"))
        {
            return PlayerPrefs.GetInt("FirstMailEarned") == 1;
        }

        return false;
    }

    public static bool GetGoodiesShake()
    {
        if (PlayerPrefs.HasKey("GoodiesShake"))
        {
            return PlayerPrefs.GetInt("GoodiesShake") == 1;
        }

        return false;
    }

	public static int GetStarsEarned()
	{
		if (PlayerPrefs.HasKey("StarsEarned"))
		{
			return PlayerPrefs.GetInt("StarsEarned");
		}
		
		return 0;
	}
	
	public static List<string> Get_Party_LocationsVisited()
	{
		List<string> parties = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-PartyLocationsVisited"))
		{
			string[] splitMail = PlayerPrefsX.GetStringArray("Party-PartyLocationsVisited");
			
			foreach (string s in splitMail)
			{
				parties.Add(s);
			}
		}
		
		return parties;
	}
	
	public static List<string> Get_Party_LocationsVisited_Season2()
	{
		List<string> parties = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-PartyLocationsVisited_Season2"))
		{
			string[] splitMail = PlayerPrefsX.GetStringArray("Party-PartyLocationsVisited_Season2");
			
			foreach (string s in splitMail)
			{
				parties.Add(s);
			}
		}
		
		return parties;
	}
	
	public static int Get_Party_CurrentHatsCompletion()
	{
		if (PlayerPrefs.HasKey("Party-CurrentHatsCompletion"))
		{
			return PlayerPrefs.GetInt("Party-CurrentHatsCompletion");
		}
		
		return 0;
	}
	
	public static int Get_Party_CurrentHatsCompletion_Season2()
	{
		if (PlayerPrefs.HasKey("Party-CurrentHatsCompletion_Season2"))
		{
			return PlayerPrefs.GetInt("Party-CurrentHatsCompletion_Season2");
		}
		
		return 0;
	}
	
	public static bool Get_Party_DidEarnXP()
	{
		if (PlayerPrefs.HasKey("Party-DidEarnXP"))
		{
			return (PlayerPrefs.GetInt("Party-DidEarnXP") == 1);
		}
		
		return false;
	}
	
	public static bool Get_Party_DidEarnXP_Season2()
	{
		if (PlayerPrefs.HasKey("Party-DidEarnXP_Season2"))
		{
			return (PlayerPrefs.GetInt("Party-DidEarnXP_Season2") == 1);
		}
		
		return false;
	}
	
	public static bool Get_Party_DidCompleteParty()
	{
		if (PlayerPrefs.HasKey("Party-DidCompleteParty"))
		{
			return (PlayerPrefs.GetInt("Party-DidCompleteParty") == 1);
		}
		
		return false;
	}
	
	public static bool Get_Party_DidCompleteParty_Season2()
	{
		if (PlayerPrefs.HasKey("Party-DidCompleteParty_Season2"))
		{
			return (PlayerPrefs.GetInt("Party-DidCompleteParty_Season2") == 1);
		}
		
		return false;
	}
	
	public static bool Get_Party_DidUnlockItems()
	{
		if (PlayerPrefs.HasKey("Party-DidUnlockItems"))
		{
			return (PlayerPrefs.GetInt("Party-DidUnlockItems") == 1);
		}
		
		return false;
	}
	
	public static bool Get_Party_DidUnlockItems_Season2()
	{
		if (PlayerPrefs.HasKey("Party-DidUnlockItems_Season2"))
		{
			return (PlayerPrefs.GetInt("Party-DidUnlockItems_Season2") == 1);
		}
		
		return false;
	}
	
	public static List<string> Get_Party_FoodItems()
	{
		List<string> foodItems = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-FoodItems"))
		{
			string[] splitFoodItems = PlayerPrefsX.GetStringArray("Party-FoodItems");
			
			foreach (string s in splitFoodItems)
			{
				foodItems.Add(s);
			}
		}
		
		return foodItems;
	}
	
	public static List<string> Get_Party_FoodItems_Season2()
	{
		List<string> foodItems = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-FoodItems_Season2"))
		{
			string[] splitFoodItems = PlayerPrefsX.GetStringArray("Party-FoodItems_Season2");
			
			foreach (string s in splitFoodItems)
			{
				foodItems.Add(s);
			}
		}
		
		return foodItems;
	}
	
	public static List<string> Get_Party_DrinkItems()
	{
		List<string> drinkItems = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-DrinkItems"))
		{
			string[] splitDrinkItems = PlayerPrefsX.GetStringArray("Party-DrinkItems");
			
			foreach (string s in splitDrinkItems)
			{
				drinkItems.Add(s);
			}
		}
		
		return drinkItems;
	}
	
	public static List<string> Get_Party_DrinkItems_Season2()
	{
		List<string> drinkItems = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-DrinkItems_Season2"))
		{
			string[] splitDrinkItems = PlayerPrefsX.GetStringArray("Party-DrinkItems_Season2");
			
			foreach (string s in splitDrinkItems)
			{
				drinkItems.Add(s);
			}
		}
		
		return drinkItems;
	}
	
	public static List<string> Get_Party_FavorItems()
	{
		List<string> favorItems = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-FavorItems"))
		{
			string[] splitFavorItems = PlayerPrefsX.GetStringArray("Party-FavorItems");
			
			foreach (string s in splitFavorItems)
			{
				favorItems.Add(s);
			}
		}
		
		return favorItems;
	}
	
	public static List<string> Get_Party_FavorItems_Season2()
	{
		List<string> favorItems = new List<string>();
		
		if (PlayerPrefs.HasKey("Party-FavorItems_Season2"))
		{
			string[] splitFavorItems = PlayerPrefsX.GetStringArray("Party-FavorItems_Season2");
			
			foreach (string s in splitFavorItems)
			{
				favorItems.Add(s);
			}
		}
		
		return favorItems;
	}
	
	public static void SetCurrentGenericGame(string scene)
	{
		string current = "Generic-Game";
		
		PlayerPrefs.SetString("CurrentGenericGame", current);
	}

	public static void GiveMail(int days)
	{
		DateTime temp = DateTime.Now.AddDays(days);
        switch (temp.DayOfWeek.ToString().ToUpper())
		{
		case "MONDAY":
			AddMail("AppleJack", days);
			break;
			
		case "TUESDAY":
			AddMail("Rarity", days);
			break;
			
		case "WEDNESDAY":
			AddMail("Fluttershy", days);
			break;
			
		case "THURSDAY":
			AddMail("TwilightSparkle", days);
			break;
			
		case "FRIDAY":
			AddMail("RainbowDash", days);
			break;
			
		case "SATURDAY":
			AddMail("PinkiePie", days);
			break;

		case "SUNDAY":
                AddMail("Common", days);
			break;
		}
	}

	public static void GiveMail_Season2(int days)
	{
		DateTime temp = DateTime.Now.AddDays(days);

        switch (temp.DayOfWeek.ToString().ToUpper())
		{
		case "MONDAY":
			AddMail_Season2("PinkiePie", days);
			break;
			
		case "TUESDAY":
			AddMail_Season2("AppleJack", days);
			break;
			
		case "WEDNESDAY":
			AddMail_Season2("Rarity", days);
			break;
			
		case "THURSDAY":
			AddMail_Season2("Fluttershy", days);
			break;
			
		case "FRIDAY":
			AddMail_Season2("TwilightSparkle", days);
			break;
			
		case "SATURDAY":
			AddMail_Season2("RainbowDash", days);
			break;

		case "SUNDAY":
                AddMail_Season2("Common", days);
			break;
		}
	}

    public static void AddMail(string set = "", int days = -1)
    {
        string date = string.Empty;
        string day = string.Empty;

        if (days != -1)
        {
            date = DateTime.Now.AddDays(days).ToShortDateString();
            day = DateTime.Now.AddDays(days).DayOfWeek.ToString().ToUpper();
        }

        PlayerPrefs.SetString("Mail-" + date, set + "-" + date + "-" + day);
        AddToMail("Mail-" + date);
        print("Added to Mail: " + set + " || " + date);
    }

    public static void AddMail_Season2(string set = "", int days = -1)
    {
        string date = string.Empty;
        string day = string.Empty;
        
        if (days != -1)
        {
            date = DateTime.Now.AddDays(days).ToShortDateString();
            day = DateTime.Now.AddDays(days).DayOfWeek.ToString().ToUpper();
        }
        
        PlayerPrefs.SetString("MailS2-" + date, set + "-" + date + "-" + day);
        AddToMail_Season2("MailS2-" + date);
        print("Added to Mail Season 2: " + set + " || " + date);
    }

    static void AddToMail(string mailName)
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("Mail");
        List<string> finalMail = new List<string>(splitMail);
        finalMail.Add(mailName);

        PlayerPrefsX.SetStringArray("Mail", finalMail.ToArray());
    }

    static void AddToMail_Season2(string mailName)
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("MailS2");
        List<string> finalMail = new List<string>(splitMail);
        finalMail.Add(mailName);
        
        PlayerPrefsX.SetStringArray("MailS2", finalMail.ToArray());
    }

    public static bool CheckMail(int day)
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("Mail");

        foreach (string s in splitMail)
        {
            string[] values = GetMail((s));

            int timeDifference = (int)DateTime.Parse(values[1]).Subtract(DateTime.Today).TotalDays;

            if (timeDifference == day)
            {
                return true;
            }
        }

        return false;
    }

    public static bool CheckMail_Season2(int day)
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("MailS2");

        foreach (string s in splitMail)
        {
            string[] values = GetMail((s));

            int timeDifference = (int)DateTime.Parse(values[1]).Subtract(DateTime.Today).TotalDays;

            if (timeDifference == day)
            {
                return true;
            }
        }

        return false;
    }

    public static void CleanAllMail()
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("Mail");
        List<string> mail = new List<string>();

        foreach (string s in splitMail)
        {
            string[] values = GetMail((s));

            if (DateTime.Compare(DateTime.Parse(values[1]), DateTime.Today) >= 0)
            {
                mail.Add(s);
            }
            else
            {
                print("Removed Mail: " + values[1]);
                PlayerPrefs.DeleteKey(s);
            }
        }

        PlayerPrefsX.SetStringArray("Mail", mail.ToArray());
    }

    public static void CleanAllMail_Season2()
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("MailS2");
        List<string> mail = new List<string>();

        foreach (string s in splitMail)
        {
            string[] values = GetMail((s));

            if (DateTime.Compare(DateTime.Parse(values[1]), DateTime.Today) >= 0)
            {
                mail.Add(s);
            }
            else
            {
                print("Removed Mail Season 2: " + values[1]);
                PlayerPrefs.DeleteKey(s);
            }
        }

        PlayerPrefsX.SetStringArray("MailS2", mail.ToArray());
    }

    public static void RemoveMail(string date)
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("Mail");
        List<string> mail = new List<string>();

        foreach (string s in splitMail)
        {
            string[] values = GetMail((s));

            if (date != values[1])
            {
                mail.Add(s);
            }
            else
            {
                print("Removed Mail: " + values[1]);
                PlayerPrefs.DeleteKey(s);
            }
        }

        PlayerPrefsX.SetStringArray("Mail", mail.ToArray());
    }

    public static void RemoveMail_Season2(string date)
    {
        string[] splitMail = PlayerPrefsX.GetStringArray("MailS2");
        List<string> mail = new List<string>();
        
        foreach (string s in splitMail)
        {
            string[] values = GetMail((s));
            
            if (date != values[1])
            {
                mail.Add(s);
            }
            else
            {
                print("Removed Mail Season 2: " + values[1]);
                PlayerPrefs.DeleteKey(s);
            }
        }
        
        PlayerPrefsX.SetStringArray("MailS2", mail.ToArray());
    }
	
	public static void SetInvite(string date, string character = "", int stars = -1, bool added = false)
	{
		string[] split = GetInvite(date);
		
		if (!string.IsNullOrEmpty(character))
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			f.Add("Pony", character);
			Localytics.tagEventWithAttributes("Party Invited", f);
		}
		
		if (string.IsNullOrEmpty(character))
		{
			character = split[0];
		}
		
		int value = 0;
		
		if (!string.IsNullOrEmpty(split[1]))
		{
			value = int.Parse(split[1]);
		}
		
		if (stars != -1)
		{
			if (added)
			{
				value += (int)stars;
			}
			else
			{
				value = (int)stars;
			}
		}
		
		PlayerPrefs.SetString("Invite-" + date, character + "-" + value);
		AddToInvites("Invite-" + date);
	}

	public static void SetInvite_Season2(string date, string character = "", int stars = -1, bool added = false)
	{
		string[] split = GetInvite_Season2(date);
		
		if (!string.IsNullOrEmpty(character))
		{
			Dictionary<string, string> f = new Dictionary<string, string>();
			f.Add("Pony", character);
			Localytics.tagEventWithAttributes("Party Invited", f);
		}
		
		if (string.IsNullOrEmpty(character))
		{
			character = split[0];
		}
		
		int value = 0;
		
		if (!string.IsNullOrEmpty(split[1]))
		{
			value = int.Parse(split[1]);
		}
		
		if (stars != -1)
		{
			if (added)
			{
				value += (int)stars;
			}
			else
			{
				value = (int)stars;
			}
		}
		
		PlayerPrefs.SetString("InviteS2-" + date, character + "-" + value);
		AddToInvites_Season2("InviteS2-" + date);
	}

	static void AddToInvites(string invite)
	{
		string[] splitInvites = PlayerPrefsX.GetStringArray("Invites");

        List<string> finalInvites = new List<string>();

        foreach (var item in splitInvites)
        {
            finalInvites.Add(item);
        }
        
        if (!finalInvites.Contains(invite))
        {
            finalInvites.Add(invite);
        }

        PlayerPrefsX.SetStringArray("Invites", finalInvites.ToArray());
	}

	static void AddToInvites_Season2(string invite)
	{
		string[] splitInvites = PlayerPrefsX.GetStringArray("InvitesS2");
		
		List<string> finalInvites = new List<string>();
		
		foreach (var item in splitInvites)
		{
			finalInvites.Add(item);
		}
		
		if (!finalInvites.Contains(invite))
		{
			finalInvites.Add(invite);
		}
		
		PlayerPrefsX.SetStringArray("InvitesS2", finalInvites.ToArray());
	}
	
	public static bool CleanAllInvites()
	{
		bool save = false;
		
		string[] invites = PlayerPrefsX.GetStringArray("Invites");
		List<string> finalInvites = new List<string>();
		
		foreach (string s in invites)
        {
			string[] values = s.Split(new char[] { '-' }, 2);

            if (DateTime.Compare(DateTime.Parse(values[1]), DateTime.Today) >= 0)
            {
                finalInvites.Add(s);
            }
            else
            {
                print("Removed Invite: " + values[1]);
                PlayerPrefs.DeleteKey(s);
				save = true;
            }
        }

        PlayerPrefsX.SetStringArray("Invites", finalInvites.ToArray());
				
		if (save)
		{
			Set_Party_LocationsVisited(true);
			Set_Party_CurrentHatsCompletion(0, false);
			Set_Party_DidEarnXP(false);
			Set_Party_DidCompleteParty(false);
			Set_Party_DidUnlockItems(false);
		}
		
		return save;
	}

	public static bool CleanAllInvites_Season2()
	{
		bool save = false;
		
		string[] invites = PlayerPrefsX.GetStringArray("InvitesS2");
		List<string> finalInvites = new List<string>();
		
		foreach (string s in invites)
		{
			string[] values = s.Split(new char[] { '-' }, 2);
			
			if (DateTime.Compare(DateTime.Parse(values[1]), DateTime.Today) >= 0)
			{
				finalInvites.Add(s);
			}
			else
			{
				print("Removed Invite Season 2: " + values[1]);
				PlayerPrefs.DeleteKey(s);
				save = true;
			}
		}
		
		PlayerPrefsX.SetStringArray("InvitesS2", finalInvites.ToArray());
		
		if (save)
		{
			Set_Party_LocationsVisited_Season2(true);
			Set_Party_CurrentHatsCompletion_Season2(0, false);
			Set_Party_DidEarnXP_Season2(false);
			Set_Party_DidCompleteParty_Season2(false);
			Set_Party_DidUnlockItems_Season2(false);
		}
		
		return save;
	}

    public static int GetTotalInvites()
    {
		return PlayerPrefsX.GetStringArray("Invites").Length;
    }

    public static int GetTotalInvites_Season2()
    {
        return PlayerPrefsX.GetStringArray("InvitesS2").Length;
    }
    
    public static void SaveParty()
    {
        print("Saved Party Data!");
        SetInvite(DateTime.Now.ToShortDateString(), string.Empty, MainController.instance.PartyLocationsVisited.Count);
        Set_Party_LocationsVisited();
        Set_Party_CurrentHatsCompletion(MainController.instance.CurrentHatsCompletion, false);
        Set_Party_DidEarnXP(MainController.instance.DidEarnXP);
        Set_Party_DidCompleteParty(MainController.instance.DidCompleteParty);
        Set_Party_DidUnlockItems(MainController.instance.DidUnlockItems);
        Set_Party_FoodItems();
        Set_Party_DrinkItems();
        Set_Party_FavorItems();
    }

    public static void SaveParty_Season2()
    {
        print("Saved Party Data Season 2!");
        SetInvite_Season2(DateTime.Now.ToShortDateString(), string.Empty, MainController.instance.PartyLocationsVisited_Season2.Count);
        Set_Party_LocationsVisited_Season2();
        Set_Party_CurrentHatsCompletion_Season2(MainController.instance.CurrentHatsCompletion_Season2, false);
        Set_Party_DidEarnXP_Season2(MainController.instance.DidEarnXP_Season2);
        Set_Party_DidCompleteParty_Season2(MainController.instance.DidCompleteParty_Season2);
        Set_Party_DidUnlockItems_Season2(MainController.instance.DidUnlockItems_Season2);
        Set_Party_FoodItems_Season2();
        Set_Party_DrinkItems_Season2();
        Set_Party_FavorItems_Season2();
    }

    public static void SetItemUnlocked(string item)
    {
        print("Unlocked Item: " + item);
        PlayerPrefs.SetInt(item + "-Unlocked", 1);
    }
	
	public static void SetItemSeen(string character, string item, int value, bool added)
	{
		if (GetPonyUnlocked(character))
		{
			LastSeenCharacter = character;
		}
		
		Dictionary<string, string> f = new Dictionary<string, string>();
		f.Add("Item", item);
		Localytics.tagEventWithAttributes("Item Picked", f);
		
		if (GetItemSeen(item) <= 0)
		{
			f = new Dictionary<string, string>();
			f.Add("Item", item);
			Localytics.tagEventWithAttributes("Item Unlocked", f);
		}
		
		SetGoodiesShake(true);
		
		int SeenValue;

		if (added)
		{
			SeenValue = PlayerPrefs.GetInt(item + "-Seen");
			PlayerPrefs.SetInt(item + "-Seen", SeenValue + value);
		}
		else
		{
			PlayerPrefs.SetInt(item + "-Seen", value);
		}

		float percentage = SaveManager.GetTotalItemsUnlocked();
		string bucket = SaveManager.GetBucketString(percentage, new float[]{ 0.05f, 0.1f, 0.15f, 0.25f, 0.5f, 0.75f, 1f }, 
		                                          new string[]{ "0-5%", "6-10%", "11-15%", "16-25%", "26-50%", "51-75%", "76-100%" });
		
		f = new Dictionary<string, string>();
		f.Add("Percentage", bucket);
		Localytics.tagEventWithAttributes("Total Items Unlocked", f);
	}

	public static void SetPonyUnlocked(string character, long ponyCode, bool value)
	{
		if (ponyCode != 0)
		{
			float daysInstalled = Mathf.Abs((float)DateTime.FromBinary(PlayerPrefsX.GetLong("InstallDate")).Subtract(DateTime.Now).TotalDays);
			
			string bucket = GetBucketString(daysInstalled, new float[]{ 1f, 5f, 10f, 15f, 30f, 60f }, 
			                            new string[]{ "0-1 Days", "2-5 Days", "6-10 Days", "11-15 Days", "16-30 Days", "31-60 Days", ">60 Days" });
			
			Dictionary<string, string> f = new Dictionary<string, string>();
			f.Add("Pony", character + " (" + ponyCode + ")");
			Localytics.tagEventWithAttributes("Scanned Pony", f);
			
			if (!GetPonyUnlocked(character))
			{
				f = new Dictionary<string, string>();
                f.Add("Days Since Install", bucket);
				f.Add("Pony", character + " (" + ponyCode + ")");
				Localytics.tagEventWithAttributes("Purchased Pony", f);
			}
		}

		print(character + " Unlocked!");
		LastSeenCharacter = character;
		PlayerPrefs.SetInt(character + "-Unlocked", value ? 1 : 0);
		
		int unlockedPonies;
		Dictionary<string, string> f2;

		if (ponyCode != 0)
		{
			unlockedPonies = GetTotalPoniesUnlocked();
			f2 = new Dictionary<string, string>();
			f2.Add("Unique Ponies", unlockedPonies.ToString());
			Localytics.tagEventWithAttributes("Total Ponies Unlocked", f2);
		}
	}
	
	public static void SetPonyLevel(string character, int value, bool added)
	{
		if (added)
		{
			int PonyLevel = PlayerPrefs.GetInt(character + "-Level");
			PlayerPrefs.SetInt(character + "-Level", PonyLevel + value);
		}
		else
		{
			PlayerPrefs.SetInt(character + "-Level", value);
		}
	}

	public static void SetPonyXP(string character, float value, bool added)
	{
		if (added)
		{
			float PonyXP = PlayerPrefs.GetFloat(character + "-XP");
			PlayerPrefs.SetFloat(character + "-XP", PonyXP + value);
		}
		else
		{
			PlayerPrefs.SetFloat(character + "-XP", value);
		}
    }

	public static void SetRevisitMessage(bool value)
	{
		PlayerPrefs.SetInt("RevisitMessage", value ? 1 : 0);
	}
	
	public static void SetFirstMailEarned(bool value)
	{
		PlayerPrefs.SetInt("FirstMailEarned", value ? 1 : 0);
	}
	
	public static void SetGoodiesShake(bool value)
	{
		PlayerPrefs.SetInt("GoodiesShake", value ? 1 : 0);
	}
	
	public static void SetStarsEarned(int value, bool added)
	{
		if (added)
		{
			int StarsEarned = PlayerPrefs.GetInt("StarsEarned");
			PlayerPrefs.SetInt("StarsEarned", StarsEarned + value);
		}
		else
		{
			PlayerPrefs.SetInt("StarsEarned", value);
		}
	}
	
	public static void Set_Party_LocationsVisited(bool reset = false)
	{
		string[] list = MainController.instance.PartyLocationsVisited.ToArray();
		
		if (reset)
		{
			list = new string[]{};
		}
		
		PlayerPrefsX.SetStringArray("Party-PartyLocationsVisited", list);
	}
	
	public static void Set_Party_LocationsVisited_Season2(bool reset = false)
	{
		string[] list = MainController.instance.PartyLocationsVisited_Season2.ToArray();
		
		if (reset)
		{
			list = new string[]{};
		}
		
		PlayerPrefsX.SetStringArray("Party-PartyLocationsVisited_Season2", list);
	}
	
	public static void Set_Party_CurrentHatsCompletion(int value, bool added)
	{
		if (added)
		{
			int HatsValue = PlayerPrefs.GetInt("Party-CurrentHatsCompletion");
			PlayerPrefs.SetInt("Party-CurrentHatsCompletion", HatsValue + value);
		}
		else
		{
			PlayerPrefs.SetInt("Party-CurrentHatsCompletion", value);
		}
	}
	
	public static void Set_Party_CurrentHatsCompletion_Season2(int value, bool added)
	{
		if (added)
		{
			int HatsValue = PlayerPrefs.GetInt("Party-CurrentHatsCompletion_Season2");
			PlayerPrefs.SetInt("Party-CurrentHatsCompletion_Season2", HatsValue + value);
		}
		else
		{
			PlayerPrefs.SetInt("Party-CurrentHatsCompletion_Season2", value);
		}
	}
	
	public static void Set_Party_DidEarnXP(bool value)
	{
		PlayerPrefs.SetInt("Party-DidEarnXP", value ? 1 : 0);
	}
	
	public static void Set_Party_DidEarnXP_Season2(bool value)
	{
		PlayerPrefs.SetInt("Party-DidEarnXP_Season2", value ? 1 : 0);
	}
	
	public static void Set_Party_DidCompleteParty(bool value)
	{
		PlayerPrefs.SetInt("Party-DidCompleteParty", value ? 1 : 0);
	}
	
	public static void Set_Party_DidCompleteParty_Season2(bool value)
	{
		PlayerPrefs.SetInt("Party-DidCompleteParty_Season2", value ? 1 : 0);
	}
	
	public static void Set_Party_DidUnlockItems(bool value)
	{
		PlayerPrefs.SetInt("Party-DidUnlockItems", value ? 1 : 0);
	}
	
	public static void Set_Party_DidUnlockItems_Season2(bool value)
	{
		PlayerPrefs.SetInt("Party-DidUnlockItems_Season2", value ? 1 : 0);
	}
	
	public static void Set_Party_FoodItems()
	{
		string[] list = FoodItems.ToArray();
		
		PlayerPrefsX.SetStringArray("Party-FoodItems", list);
	}
	
	public static void Set_Party_FoodItems_Season2()
	{
		string[] list = FoodItems_Season2.ToArray();
		
		PlayerPrefsX.SetStringArray("Party-FoodItems_Season2", list);
	}
	
	public static void Set_Party_DrinkItems()
	{
		string[] list = DrinkItems.ToArray();
		
		PlayerPrefsX.SetStringArray("Party-DrinkItems", list);
	}
	
	public static void Set_Party_DrinkItems_Season2()
	{
		string[] list = DrinkItems_Season2.ToArray();
		
		PlayerPrefsX.SetStringArray("Party-DrinkItems_Season2", list);
	}
	
	public static void Set_Party_FavorItems()
	{
		string[] list = FavorItems.ToArray();
		
		PlayerPrefsX.SetStringArray("Party-FavorItems", list);
	}
	
	public static void Set_Party_FavorItems_Season2()
	{
		string[] list = FavorItems_Season2.ToArray();
		
		PlayerPrefsX.SetStringArray("Party-FavorItems_Season2", list);
	}
	
	public static bool GetTutorialSeen(string tut)
	{
		if (DisableTutorials)
		{
			return true;
		}

		string[] splitTut = PlayerPrefsX.GetStringArray("Tutorials");
		
		foreach (string s in splitTut)
		{
			if (s == tut)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public static void SetTutorialSeen(string tut)
	{
		string[] splitTut = PlayerPrefsX.GetStringArray("Tutorials");
		List<string> finalTut = new List<string>(splitTut);

		if (!finalTut.Contains(tut))
		{
			finalTut.Add(tut);
		}
		
		PlayerPrefsX.SetStringArray("Tutorials", finalTut.ToArray());
		
		#if UNITY_EDITOR
		print(tut + " Has Been Seen");
		#endif
	}
	
	public static void SaveBundleVersion(string bundle, string version)
	{
		PlayerPrefs.SetString(bundle, version);
	}
	
	public static string GetBundleVersion(string bundle)
	{
        if (PlayerPrefs.HasKey(bundle))
        {
            return PlayerPrefs.GetString(bundle);
        }
		return string.Empty;
	}

	public static bool CheckBundleVersion(string bundle, string version)
	{
		if (PlayerPrefs.HasKey(bundle))
		{
			if (PlayerPrefs.GetString(bundle) == version)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		return false;
	}
	
	public static string GetBucketString(float value, float[] values, string[] bucketValues)
	{
		for (int j = 0; j < values.Length; j++)
		{
			if (value < values[j])
			{
				return bucketValues[j];
			}
		}
		
		return bucketValues[bucketValues.Length - 1];
	}

	public static void DeleteInvite(string date)
	{
		PlayerPrefs.DeleteKey("Invite-" + date);
	}
	
	void OnApplicationQuit()
	{
		PlayerPrefs.Save();
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			using (var localytics = new AndroidJavaClass("com.prime31.LocalyticsPlugin"))
			{
				var instance = localytics.CallStatic<AndroidJavaObject>("instance");
				
				if (pauseStatus)
				{
					Debug.Log("paused local");
					instance.CallStatic("onPause");
				}
				else
				{
					Debug.Log("resumed local");
					instance.CallStatic("onResume");
				}
			}
		}
	}
}
