/*
 * Loads localized strings from text assets under Resources and looks them up by key, with a
 * fallback whenever a key or a locale is missing. The constructor reads the comma-separated locale
 * list, derives a language from the system language (the country is always US), picks the closest
 * available locale, and loads that locale's zero-separated key/value file into a dictionary.
 * GetString and Format read that dictionary. SetLocale and Refresh rebuild it, so strings the
 * caller fetched earlier keep their old values.
 */
namespace EvbeDex
{
  using System;
  using System.Collections.Generic;
  using UnityEngine;

  public class Locale : Singleton<Locale>
  {
    string language;
    string country;
    string explicitlySetLocale;

    string currentLocale;
    string[] availableLocales;

    string[] stringIDs;
    Dictionary<string, string> strings;

    // File paths are relative to the Resources folder
    private const string resourceFolder = "Text";
    private const string resourceSuffix = "_Strings";

    /// <summary>
    /// The order matters. GetLocale reads availableLocales, language and country, so those must be
    /// set first, and LoadStrings builds its file path from currentLocale.
    /// </summary>
    public Locale()
    {
      LoadAvailableLocales();
      SetDefaultLanguageAndCountry();
      currentLocale = GetLocale(availableLocales);
      LoadStrings();
    }

    // MARK: - Public Interface

    public string GetString(string key)
    {
      string value;

      // A missing key returns the key itself, so untranslated text shows its ID. A null key
      // returns null and an empty key returns "".
      if (string.IsNullOrEmpty(key) || !strings.TryGetValue(key, out value))
      {
        // Strings not found translates to the key itself.
        value = key;
      }

      return value;
    }

    /// <summary>
    /// Unlike GetString, a miss is reported as false with localized set to null, so callers can
    /// tell "no translation" apart from text that happens to equal its key.
    /// </summary>
    public bool TryGetString(string key, out string localized)
    {
      if (string.IsNullOrEmpty(key) || !strings.TryGetValue(key, out localized))
      {
        localized = null;
        return false;
      }
      return true;
    }

    public string Format(string key, params object[] templateArguments)
    {
      var template = GetString(key);
      // Example: with the template "{0} coins" and no arguments, string.Format throws
      // FormatException. The error is logged and the raw template "{0} coins" is returned.
      try
      {
        return string.Format(template, templateArguments);
      }
      catch (FormatException e)
      {
        Debug.LogErrorFormat("Error in template format for string \"{0}\" for locale \"{1}\": \"{2}\": {3} ",
                             key, currentLocale, template, e);
        return template;
      }
    }

    /// <summary>
    /// Returns false both for a missing key and for a template that cannot be formatted. In either
    /// case localized is null.
    /// </summary>
    public bool TryFormat(string key, out string localized, params object[] templateArguments)
    {
      var template = default(string);
      if (!TryGetString(key, out template))
      {
        localized = null;
        return false;
      }

      try
      {
        localized = string.Format(template, templateArguments);
      }
      catch (FormatException e)
      {
        Debug.LogErrorFormat("Error in template format for string \"{0}\" for locale \"{1}\": \"{2}\": {3} ",
                             key, currentLocale, template, e);
        localized = null;
        return false;
      }

      return true;
    }

    public string GetDefaultLanguageOrLocale()
    {
      // An explicit SetLocale value overrides the system-derived language, so this can return a
      // full code such as "de-DE" or just "de".
      if (explicitlySetLocale != null)
      {
        return explicitlySetLocale;
      }
      return language;
    }

    public string GetDefaultCountry()
    {
      return country;
    }

    public string GetCurrentLocale()
    {
      return currentLocale;
    }

    /// <summary>
    /// The code is not checked against availableLocales. If no matching asset exists, LoadStrings
    /// logs an error and leaves the dictionary empty, so every lookup returns its key.
    /// </summary>
    public void SetLocale(string localeCode)
    {
      explicitlySetLocale = localeCode;
      currentLocale = localeCode;
      LoadStrings();
    }

    public string[] GetAvailableLocales()
    {
      // In the editor the list is re-read on every call. In a player it is read only once, unless
      // Refresh reloads it.
      if (availableLocales == null || Application.isEditor)
      {
        // Re-read files since they may have changed in the editor.
        LoadAvailableLocales();
      }
      return availableLocales;
    }

    /// <summary>
    /// Tries, in order: an exact match, the mapped regional code, then a match on the first two
    /// characters, and finally "en-US". Example: Spanish system language gives "es-US", which is
    /// not listed, maps to "es-419", and matches if that locale exists. Russian gives "ru-US",
    /// which has no mapping, so it falls through to the first entry starting with "ru", such as
    /// "ru-RU".
    /// </summary>
    public string GetLocale(string[] availableLocales)
    {
      string preferredLocale;
      if (explicitlySetLocale != null)
      {
        preferredLocale = explicitlySetLocale;
      }
      else
      {
        preferredLocale = language + "-" + country;
      }

      // see if we have a perfect match
      for (int i = 0; i < availableLocales.Length; i++)
      {
        if (availableLocales[i].Equals(preferredLocale))
        {
          return preferredLocale;
        }
      }

      // convert foreign countries to a supported country (i.e., use Spanish for Mexico and Spain)
      var convertedLocale = default(string);
      if (countrySpecificLocales.TryGetValue(preferredLocale, out convertedLocale))
      {
        preferredLocale = convertedLocale;
      }

      // see again if we got a match
      for (int i = 0; i < availableLocales.Length; i++)
      {
        if (availableLocales[i].Equals(preferredLocale))
        {
          return preferredLocale;
        }
      }

      // Fall back to language match only (i.e., ru-DZ or ru-KWT would match ru-RU)
      for (int i = 0; i < availableLocales.Length; i++)
      {
        // Only the first two characters are compared. The first listed locale with that prefix
        // wins, so the order of entries in the Languages asset decides between variants.
        if (availableLocales[i].Substring(0, 2).Equals(preferredLocale.Substring(0, 2)))
        {
          return availableLocales[i];
        }
      }

      // Fall back to en-US if difficult
      return "en-US";
    }

    /// <summary>
    /// Returns an empty array rather than null before any strings are loaded, so callers can
    /// iterate without a check.
    /// </summary>
    public string[] GetStringIDs()
    {
      if (stringIDs == null)
      {
        return new string[0];
      }
      return stringIDs;
    }

    // MARK: - Private Implementation

    public void Refresh()
    {
      LoadAvailableLocales();
      LoadStrings();
    }

    private void LoadAvailableLocales()
    {
      // Resources paths leave out the file extension. This loads the asset "Text/Languages".
      string filePath = resourceFolder + "/Languages";
      var textAsset = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
      if (textAsset == null)
      {
        Debug.LogErrorFormat("Failed to load asset {0} - no languages available", filePath);
        availableLocales = new string[0];
        return;
      }
      // Entries are compared exactly later on, so the asset must list codes separated by bare
      // commas with no spaces or line breaks.
      availableLocales = textAsset.text.Split(',');
    }

    private void LoadStrings()
    {
      strings = new Dictionary<string, string>();

      // Example: for locale "en-US" the asset loaded is "Text/en-US_Strings".
      var filePath = resourceFolder + "/" + currentLocale + resourceSuffix;
      var textAsset = (TextAsset)Resources.Load(filePath, typeof(TextAsset));
      if (textAsset == null)
      {
        Debug.LogErrorFormat("Asset not found: {0}", filePath);
        this.strings = new Dictionary<string, string>();
        this.stringIDs = new string[0];
        return;
      }

      // The file alternates key and value as zero-terminated UTF-8 strings. If a key comes last
      // with no value, GetNext returns "" for its value.
      var reader = new SeparatedStringReader(textAsset.bytes);
      var stringIDList = new List<string>();
      while (reader.HasNext())
      {
        string key = reader.GetNext();
        string value = reader.GetNext();
        // If a key appears twice, the later value wins, but the key is added to stringIDs twice.
        strings[key] = value;
        stringIDList.Add(key);
      }
      stringIDs = stringIDList.ToArray();
    }

    void SetDefaultLanguageAndCountry()
    {
      // The country is never derived from the system, so the preferred code is always language +
      // "-US" unless a locale is set explicitly.
      country = "US";

      switch (Application.systemLanguage)
      {
        case SystemLanguage.English:
          language = "en";
          break;

        case SystemLanguage.German:
          language = "de";
          break;

        case SystemLanguage.French:
          language = "fr";
          break;

        case SystemLanguage.Spanish:
          language = "es";
          break;

        case SystemLanguage.Italian:
          language = "it";
          break;

        case SystemLanguage.Japanese:
          language = "ja";
          break;

        case SystemLanguage.Korean:
          language = "ko";
          break;

        case SystemLanguage.Russian:
          language = "ru";
          break;

        // Only traditional Chinese maps to "zh". Any system language not listed here, including
        // simplified Chinese, falls to the default "en".
        case SystemLanguage.ChineseTraditional:
          language = "zh";
          break;

        default:
          language = "en";
          break;
      }
    }

    /// <summary>
    /// Maps country-specific codes to the regional locale shipped for them. It is consulted only
    /// after an exact match fails, so a locale such as "es-MX" added to the Languages asset is used
    /// directly.
    /// </summary>
    static Dictionary<string, string> countrySpecificLocales = new Dictionary<string, string>() {
      {"es-AR", "es-419"},
      {"es-BO", "es-419"},
      {"es-CL", "es-419"},
      {"es-CO", "es-419"},
      {"es-CR", "es-419"},
      {"es-DO", "es-419"},
      {"es-EC", "es-419"},
      {"es-GT", "es-419"},
      {"es-HN", "es-419"},
      {"es-MX", "es-419"},
      {"es-NI", "es-419"},
      {"es-PA", "es-419"},
      {"es-PE", "es-419"},
      {"es-PR", "es-419"},
      {"es-PY", "es-419"},
      {"es-SV", "es-419"},
      {"es-US", "es-419"},
      {"es-UY", "es-419"},
      {"es-VE", "es-419"},
      {"es-CU", "es-419"},
      {"en-AU", "en-GB"},
      {"zh-SG", "zh-TW"},
      {"zh-MO", "zh-TW"},
      {"zh-HK", "zh-TW"},
      {"zh-CN", "zh-TW"},
    };

    [Obsolete("GetLanguage is deprecated, use GetResourceLocale instead.")]
    public string GetLanguage()
    {
      // Returns the full locale code (for example "en-US"), not just the language.
      return GetCurrentLocale();
    }

    [Obsolete("SetLanguage is deprecated, use SetLocale instead.")]
    public void SetLanguage(string languageCode)
    {
      this.SetLocale(languageCode);
    }

    [Obsolete("GetAvailableLanguages is deprecated, use GetAvailableLocales instead.")]
    public string[] GetAvailableLanguages()
    {
      return GetAvailableLocales();
    }
  }
}
