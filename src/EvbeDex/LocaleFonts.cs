/*
 * Holds font overrides per locale, set in the inspector, and returns the entry whose code exactly
 * equals the current Locale code, or null when none does.
 */
namespace EvbeDex
{
  using System;
  using TMPro;
  using UnityEngine;

  public class LocaleFonts : SingleInstanceBehavior<LocaleFonts>
  {
    [SerializeField]
    [Tooltip("Locales that should use a specific font")]
    Settings[] localeSettings;

    /// <summary>
    /// This is a linear scan in which the first matching entry wins. The comparison is exact, so an
    /// entry for "ja" never matches a current locale of "ja-JP".
    /// </summary>
    public Settings GetCurrentLocaleSettings()
    {
      string currentLocale = Locale.Instance.GetCurrentLocale();
      for (int i = 0, n = localeSettings.Length; i < n; ++i)
      {
        if (localeSettings[i].locale == currentLocale)
        {
          return localeSettings[i];
        }

      }
      return null;
    }

    [Serializable]
    public class Settings
    {
      [Tooltip("Locale code (language or language-region)")]
      public string locale;
      [Tooltip("The font to use for text in this locale")]
      public Font font;
      [Tooltip("The TMPro font to use for text in this locale")]
      public TMP_FontAsset fontTMPro;
      /// <summary>
      /// LocalizedText multiplies the text's original font size by this value and rounds the
      /// result.
      /// </summary>
      [Tooltip("The size of the text relative to the original font")]
      public float scale = 1.0f;
    }
  }
}
