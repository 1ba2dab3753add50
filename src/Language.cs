/*
 * Resolves language and region settings for localization. One lookup maps the device's Unity
 * system language to a localization key, with English as the fallback. Another turns a chosen
 * localization key into a language code through the worker master data, falling back to the
 * default entry. The country code comes from the native locale plugin, with "us" as the fallback.
 */
using System.Collections.Generic;
using UnityEngine;

public class Language
{
    public static readonly string DefaultLocalizationKey = "English";
    public static readonly string DefaultCountryCode     = "us";

    /// <summary>
    /// Each value is a two-element array indexed by LanguageTableValue. Chinese and
    /// ChineseTraditional map to the same pair.
    /// </summary>
    public static readonly Dictionary<SystemLanguage, string[]> LanguageTabel = new Dictionary<SystemLanguage, string[]>()
    {
        { SystemLanguage.English   , new string[] { "en", "English"            } },
        { SystemLanguage.Japanese  , new string[] { "ja", "Japanese"           } },
        { SystemLanguage.French    , new string[] { "fr", "French"             } },
        { SystemLanguage.Italian   , new string[] { "it", "Italian"            } },
        { SystemLanguage.German    , new string[] { "de", "German"             } },
        { SystemLanguage.Spanish   , new string[] { "es", "Spanish"            } },
        { SystemLanguage.Russian   , new string[] { "ru", "Russian"            } },
        { SystemLanguage.Korean    , new string[] { "ko", "Korean"             } },
        { SystemLanguage.Chinese   , new string[] { "zi", "Traditional_Chinese" } },
        { SystemLanguage.ChineseSimplified   , new string[] { "zh", "Simplified_Chinese" } },
        { SystemLanguage.ChineseTraditional   , new string[] { "zi", "Traditional_Chinese" } },
        { SystemLanguage.Portuguese, new string[] { "pt", "Portuguese"         } },
    };

    /// <summary>
    /// These are the array positions used inside each LanguageTabel value.
    /// </summary>
    private enum LanguageTableValue
    {
        CountryCode = 0,
        LocalizeKey = 1,
    }
    
    public static string GetFirstLanguageKey()
    {
        var ret = string.Empty;

        var lang = Application.systemLanguage;

        // A device language missing from the table, such as Dutch, resolves to "English".
        if ( !LanguageTabel.ContainsKey( lang ) )
        {
            ret = LanguageTabel[ SystemLanguage.English ][(int) LanguageTableValue.LocalizeKey];
        }
        else
        {
            ret = LanguageTabel[lang][(int) LanguageTableValue.LocalizeKey];
        }

        return ret;
    }

    /// <summary>
    /// The master data must hold an entry for DefaultLocalizationKey, because two of the three
    /// branches index it directly. An unknown option also resets LocalizeManager.language to the
    /// default entry's localization key. An empty option only returns the default code and leaves
    /// the language setting unchanged.
    /// </summary>
    public static void GetLanguageCode(string optionLanguage, out string languageCode, out string countryCode)
    {
        countryCode = GetCountryCode();

        if (string.IsNullOrEmpty(optionLanguage))
        {
            languageCode = Worker.WorkerMasterData.instance.languageMasterLkey[DefaultLocalizationKey].code;
        }
        else if (Worker.WorkerMasterData.instance.languageMasterLkey.ContainsKey(optionLanguage))
        {
            languageCode = Worker.WorkerMasterData.instance.languageMasterLkey[optionLanguage].code;
        }
        else
        {
            languageCode = Worker.WorkerMasterData.instance.languageMasterLkey[DefaultLocalizationKey].code;
            TALDAREN.LocalizeManager.language = Worker.WorkerMasterData.instance.languageMasterLkey[DefaultLocalizationKey].localization_key;
        }
    }

    public static string GetCountryCode()
    {
        var locales = LocalePlugin.GetLocalInfo();
        
        // The country is read from the third element the plugin returns. If that element is null
        // or empty, DefaultCountryCode is used.
        var countryCode = locales[2];
        if ( string.IsNullOrEmpty( countryCode ) )
        {
            countryCode = DefaultCountryCode;
        }

        return countryCode;
    }
}
