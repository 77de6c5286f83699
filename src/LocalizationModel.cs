/*
 * Holds every localized string in a static table keyed by string ID and then language. Awake
 * builds it from the LocalizationInfo doc, and LocalizationUpdateInfo rows override matching keys.
 * Lookups return an unknown ID unchanged. The current language is static; SetLanguage stores it in
 * PlayerPrefs, the save and server methods carry it, and it is announced to subscribers such as
 * LocalizedText once the game is loaded. Fonts are chosen per language group and cached:
 * TextMeshPro fonts load lazily from Resources, while tk2d fonts come from the inspector with a
 * Resources fallback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LocalizationModel : Singleton<LocalizationModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave
{
    /// <summary>
    /// The table is static so the static GetLocalizedString works without the instance;
    /// ParseLocalizationInfoDoc replaces it with a new dictionary.
    /// </summary>
    private static Dictionary<string, Dictionary<Language, string>> localizations = new Dictionary<string, Dictionary<Language, string>>();
    /// <summary>
    /// Used only as the initial capacity of each row's per-language dictionary.
    /// </summary>
    private static int NUM_OF_LANGUAGES = Enum.GetValues(typeof(Language)).Length;
    public static Language currentLanguage { get; private set; }

    public TMP_FontAsset fontDefault;
    public tk2dFontData fontTitanOrange;
    public tk2dFontData fontTitanRed;
    public tk2dFontData fontTitanWhite;
    public tk2dFontData fontRedOutline;
    public tk2dFontData fontStageRed;
    public tk2dFontData fontStagePurple;
    public tk2dFontData fontStageGreen;
    public tk2dFontData fontStageBlue;
    public tk2dFontData fontBattle;
    public tk2dFontData fontBigBoss;
    public tk2dFontData fontMiniBoss;

    /// <summary>
    /// Starts with only OpenSans from the inspector; other families are added by SetFont the first
    /// time they are needed.
    /// </summary>
    private Dictionary<GHFont, TMP_FontAsset> fontDict = new Dictionary<GHFont, TMP_FontAsset>(GHComparers.GHFontComparer);
    private Dictionary<GHtk2dFont, tk2dFontData> fontTK2D_Dict = new Dictionary<GHtk2dFont, tk2dFontData>(GHComparers.GHtk2dFontComparer);
    /// <summary>
    /// Invoked by SetLanguage only when GameController.isGameLoaded is true, so changes made
    /// earlier reach no subscriber.
    /// </summary>
    public Action<Language> LanguageChangedDelegate;

    void Awake()
    {
        // Parsing comes first, so strings are available to anything that runs after this Awake.
        ParseLocalizationInfoDoc();
        fontDict[GHFont.OpenSans] = fontDefault;
        fontTK2D_Dict[GHtk2dFont.TitanOrange] = fontTitanOrange;
        fontTK2D_Dict[GHtk2dFont.TitanRed] = fontTitanRed;
        fontTK2D_Dict[GHtk2dFont.TitanWhite] = fontTitanWhite;
        fontTK2D_Dict[GHtk2dFont.RedOutline] = fontRedOutline;
        fontTK2D_Dict[GHtk2dFont.StageRed] = fontStageRed;
        fontTK2D_Dict[GHtk2dFont.StagePurple] = fontStagePurple;
        fontTK2D_Dict[GHtk2dFont.StageGreen] = fontStageGreen;
        fontTK2D_Dict[GHtk2dFont.StageBlue] = fontStageBlue;
        fontTK2D_Dict[GHtk2dFont.Battle] = fontBattle;
        fontTK2D_Dict[GHtk2dFont.BigBoss] = fontBigBoss;
        fontTK2D_Dict[GHtk2dFont.MiniBoss] = fontMiniBoss;
    }

    public void SaveToSaveDict(SaveDict<ISavableGlobal> writeToThis)
    {
        writeToThis["currentLanguage"] = currentLanguage;
    }

    /// <summary>
    /// A missing key falls back to the device language. The value goes through SetLanguage, so
    /// PlayerPrefs is updated and listeners are told.
    /// </summary>
    public void LoadFromSaveDict(SaveDict<ISavableGlobal> readFromThis)
    {
        SetLanguage(readFromThis.GetValueOrDefault<Language>("currentLanguage", GetDefaultLanguage()));
    }

    public void SaveToServer(Dictionary<string, object> saveDict)
    {
        saveDict["currentLanguage"] = currentLanguage;
    }

    /// <summary>
    /// Server data uses the same "currentLanguage" key as the local save, so it is wrapped and
    /// loaded the same way.
    /// </summary>
    public void LoadFromServer(Dictionary<string, object> saveDict)
    {
        SaveDict<ISavableGlobal> loadDict = new SaveDict<ISavableGlobal>(saveDict);
        LoadFromSaveDict(loadDict);
    }

    public void SyncToServer(Dictionary<string, object> saveDict)
    {
    }

    public void SetFont(TextMeshPro tmpText)
    {
        SetFont(tmpText, currentLanguage);
    }

    /// <summary>
    /// Chooses a font family and line spacing per language group: CJK uses Yuanti at -10, Korean
    /// uses KoreanAdobeGothic at -22, and the listed European languages and Russian use
    /// RoWArialBlack at -13. Any other language, such as English or Dutch, keeps OpenSans at -17.
    /// </summary>
    public void SetFont(TextMeshPro tmpText, Language iLanguage)
    {
        if (tmpText == null)
            return;

        GHFont f = GHFont.OpenSans;
        tmpText.lineSpacing = -17;
        if (iLanguage == Language.ChineseSimp || iLanguage == Language.ChineseTrad || iLanguage == Language.Japanese)
        {
            
            f = GHFont.Yuanti;
            tmpText.lineSpacing = -10;
        }
        else if (iLanguage == Language.Korean)
        {
            f = GHFont.KoreanAdobeGothic;
            tmpText.lineSpacing = -22;
        }
        else if (
            iLanguage == Language.Russian ||
            iLanguage == Language.Norwegian ||
            iLanguage == Language.Danish ||
            iLanguage == Language.French ||
            iLanguage == Language.German ||
            iLanguage == Language.Portuguese ||
            iLanguage == Language.Spanish ||
            iLanguage == Language.Turkish ||
            iLanguage == Language.Italian ||
            iLanguage == Language.Swedish
            )
        {
            f = GHFont.RoWArialBlack;
            tmpText.lineSpacing = -13;
        }

        TMP_FontAsset targetFont;
        if (fontDict.ContainsKey(f))
        {
            targetFont = fontDict[f];
        }
        else
        {
            // A family not yet cached is loaded from "Font/" plus its enum name and stored,
            // whatever Load returns, so later calls skip Resources.
            targetFont = Resources.Load<TMP_FontAsset>("Font/" + f.ToString());
            fontDict.Add(f, targetFont);
        }

        if (tmpText.font != targetFont)
        {
            tmpText.font = targetFont;
        }
    }

    public void SetFontAndText(TMPro.TextMeshPro tmpText, Language iLanguage, string text)
    {
        if (tmpText == null)
            return;

        SetFont(tmpText, iLanguage);
        // text is a string ID, so an ID with no entry is displayed as written.
        tmpText.text = GetLocalizedString(text);
    }

    /// <summary>
    /// Rows without a StringID cell are skipped. Each kept row becomes a dictionary holding all
    /// sixteen language columns.
    /// </summary>
    private void ParseLocalizationInfoDoc()
    {
        localizations = new Dictionary<string, Dictionary<Language, string>>(2000);
        InfoDoc doc = InfoDocs.GetInfoDoc("LocalizationInfo");
        if (doc != null)
        {
            for (int i = 0; i < doc.GetRowCount(); ++i)
            {
                string key;
                if (!doc.TryGetCell<string>(i, "StringID", out key, false))
                    continue;
                Dictionary<Language, string> l = new Dictionary<Language, string>(NUM_OF_LANGUAGES, GHComparers.LanguageComparer);

                l.Add(Language.English, doc.GetCellString(i, "English"));
                l.Add(Language.ChineseTrad, doc.GetCellString(i, "ChineseTrad"));
                l.Add(Language.ChineseSimp, doc.GetCellString(i, "ChineseSimp"));
                l.Add(Language.Japanese, doc.GetCellString(i, "Japanese"));
                l.Add(Language.Korean, doc.GetCellString(i, "Korean"));
                l.Add(Language.Danish, doc.GetCellString(i, "Danish"));
                l.Add(Language.Dutch, doc.GetCellString(i, "Dutch"));
                l.Add(Language.French, doc.GetCellString(i, "French"));
                l.Add(Language.German, doc.GetCellString(i, "German"));
                l.Add(Language.Italian, doc.GetCellString(i, "Italian"));
                l.Add(Language.Norwegian, doc.GetCellString(i, "Norwegian"));
                l.Add(Language.Russian, doc.GetCellString(i, "Russian"));
                l.Add(Language.Spanish, doc.GetCellString(i, "Spanish"));
                l.Add(Language.Swedish, doc.GetCellString(i, "Swedish"));
                l.Add(Language.Turkish, doc.GetCellString(i, "Turkish"));
                l.Add(Language.Portuguese, doc.GetCellString(i, "Portuguese"));

                // A duplicate key keeps the later row and is only reported in test mode.
                if (localizations.ContainsKey(key))
                {
                    if (GameModel.isTestMode)
                    {
                        GHDebug.LogError("Duplicated Localization Key:" + key);
                    }
                    localizations[key] = l;
                }
                else
                    localizations.Add(key, l);

                // Check language against English
                if (GameModel.isTestMode && l.ContainsValue("Loading...") && !key.Equals("LOADING"))
                {
                    GHDebug.LogError("Fix " + key + " in the LocalizationInfo.cvs.\n" + MiniJSON.Json.Serialize(l));
                }
            }
        }

        InfoDoc updateDoc = InfoDocs.GetInfoDoc("LocalizationUpdateInfo");
        if (updateDoc != null)
        {
            for (int i = 0; i < updateDoc.GetRowCount(); ++i)
            {
                string key;
                if (!updateDoc.TryGetCell<string>(i, "StringID", out key, false))
                    continue;
                Dictionary<Language, string> l = new Dictionary<Language, string>(NUM_OF_LANGUAGES, GHComparers.LanguageComparer);

                l.Add(Language.English, updateDoc.GetCellString(i, "English"));
                l.Add(Language.ChineseTrad, updateDoc.GetCellString(i, "ChineseTrad"));
                l.Add(Language.ChineseSimp, updateDoc.GetCellString(i, "ChineseSimp"));
                l.Add(Language.Japanese, updateDoc.GetCellString(i, "Japanese"));
                l.Add(Language.Korean, updateDoc.GetCellString(i, "Korean"));
                l.Add(Language.Danish, updateDoc.GetCellString(i, "Danish"));
                l.Add(Language.Dutch, updateDoc.GetCellString(i, "Dutch"));
                l.Add(Language.French, updateDoc.GetCellString(i, "French"));
                l.Add(Language.German, updateDoc.GetCellString(i, "German"));
                l.Add(Language.Italian, updateDoc.GetCellString(i, "Italian"));
                l.Add(Language.Norwegian, updateDoc.GetCellString(i, "Norwegian"));
                l.Add(Language.Russian, updateDoc.GetCellString(i, "Russian"));
                l.Add(Language.Spanish, updateDoc.GetCellString(i, "Spanish"));
                l.Add(Language.Swedish, updateDoc.GetCellString(i, "Swedish"));
                l.Add(Language.Turkish, updateDoc.GetCellString(i, "Turkish"));
                l.Add(Language.Portuguese, updateDoc.GetCellString(i, "Portuguese"));

                // Override the existing keys
                if (localizations.ContainsKey(key))
                    localizations[key] = l;
                else
                    localizations.Add(key, l);
            }
        }
    }

    /// <summary>
    /// Maps the device language to a supported Language; all three Chinese variants map to
    /// ChineseTrad, and any unlisted language gives English.
    /// </summary>
    public static Language GetDefaultLanguage()
    {
        Language lang = Language.English;
        SystemLanguage systemLanguage = Application.systemLanguage;

        switch (systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                lang = Language.ChineseTrad;
                break;
            case SystemLanguage.Japanese:
                lang = Language.Japanese;
                break;
            case SystemLanguage.Swedish:
                lang = Language.Swedish;
                break;
            case SystemLanguage.French:
                lang = Language.French;
                break;
            case SystemLanguage.German:
                lang = Language.German;
                break;
            case SystemLanguage.Spanish:
                lang = Language.Spanish;
                break;
            case SystemLanguage.Korean:
                lang = Language.Korean;
                break;
            case SystemLanguage.Russian:
                lang = Language.Russian;
                break;
            case SystemLanguage.Italian:
                lang = Language.Italian;
                break;
            case SystemLanguage.Danish:
                lang = Language.Danish;
                break;
            case SystemLanguage.Dutch:
                lang = Language.Dutch;
                break;
            case SystemLanguage.Turkish:
                lang = Language.Turkish;
                break;
            case SystemLanguage.Norwegian:
                lang = Language.Norwegian;
                break;
            case SystemLanguage.Portuguese:
                lang = Language.Portuguese;
                break;
                
        }

        return lang;
    }

    public void SetLanguage(Language iLanguage)
    {
        if (GameModel.isBetaBuild)
        {
        }
        // The PlayerPrefs copy is what LoadingTextScript reads on the next launch.
        currentLanguage = iLanguage;
        PlayerPrefs.SetString("current_language", GHTool.GetEnumString(iLanguage));
        PlayerPrefs.Save();

        if (LanguageChangedDelegate != null && GameController.isGameLoaded)
        {
            LanguageChangedDelegate(currentLanguage);
        }
    }

    /// <summary>
    /// Indexes by currentLanguage, so a row lacking that language would throw; rows built by
    /// ParseLocalizationInfoDoc hold all sixteen.
    /// </summary>
    public static string GetLocalizedString(string iStringID)
    {
        if (localizations.ContainsKey(iStringID))
        {
            return localizations[iStringID][currentLanguage];
        }
        else
        {
            return iStringID;
        }
    }

    /// <summary>
    /// Same lookup as the static overload, but for an explicit language instead of currentLanguage.
    /// </summary>
    public string GetLocalizedString(string iStringID, Language iLanguage)
    {
        if (localizations.ContainsKey(iStringID))
        {
            return localizations[iStringID][iLanguage];
        }
        else
        {
            return iStringID;
        }
    }

    public void CycleLanguage()
    {
        int langInt = (int)currentLanguage;
        langInt++;
        // Wraps to 0 after 15; for example, 15 becomes 16 and then 0. The value is then applied
        // through SetLanguage so it is saved and announced.
        if (langInt > 15)
        {
            langInt = 0;
        }
        currentLanguage = (Language)langInt;
        SetLanguage(currentLanguage);
        GHDebug.Log("New Language:" + currentLanguage);
    }

    public tk2dFontData GetTk2dFontData(GHtk2dFont font)
    {
        // A missing entry is logged and then loaded from "Font/tk2dFont/Font" + name + "data", for
        // example "Font/tk2dFont/FontBattledata" for Battle, and cached.
        if (!fontTK2D_Dict.ContainsKey(font))
        {
            GHDebug.LogError("font:Font/tk2dFont/Font" + font.ToString());
            fontTK2D_Dict[font] = Resources.Load<tk2dFontData>("Font/tk2dFont/Font" + font.ToString() + "data");
        }

        return fontTK2D_Dict[font];
    }
}
