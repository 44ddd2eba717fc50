/*
 * Shows a string from Locale on whichever UI Text, TextMesh or TMP_Text component sits on the same
 * GameObject, filling in up to ten template arguments, and swaps the font when LocaleFonts has an
 * entry for the current locale. Start must call FindComponents before UpdateText and UpdateFont,
 * because both skip writing while no text component has been found. The original font and size are
 * stored the first time an override is applied, so UpdateFont can restore them or rescale from
 * them later.
 */
namespace EvbeDex
{
  using System;
  using TMPro;
  using UnityEngine;
  using UnityEngine.UI;

  [DisallowMultipleComponent]
  public class LocalizedText : MonoBehaviour
  {
    [SerializeField] private string stringID;

    private ITextComponent textComponent;

    private bool fontOverridden;
    private FontProxy? originalFont;
    private int originalFontSize;

    /// <summary>
    /// There are ten slots, so index 0–9 only; any other index throws. Unset slots stay null, and
    /// string.Format renders them as empty text.
    /// </summary>
    private string[] templateArguments = new string[10];
    /// <summary>
    /// Caches the last integer written to each slot, so repeated equal integers skip reformatting.
    /// The string overload clears the cache for its slot.
    /// </summary>
    private int?[] templateArgumentsInts = new int?[10];

    private void Start()
    {
      FindComponents();
      UpdateText();
      UpdateFont();
    }

    /// <summary>
    /// If this is called before Start, no text component has been found yet, so the new string only
    /// appears once Start runs.
    /// </summary>
    public void ShowString(string stringID)
    {
      this.stringID = stringID;
      UpdateText();
    }

    public void SetTemplateArgument(int index, string value)
    {
      // The text is re-formatted only when the value changes. This keeps per-frame callers cheap.
      if (templateArguments[index] == null || !templateArguments[index].Equals(value))
      {
        templateArguments[index] = value;
        templateArgumentsInts[index] = null;
        UpdateText();
      }
    }

    public void SetTemplateArgument(int index, int value)
    {
      // Example: calling SetTemplateArgument(0, 5) twice reformats only once. The second call
      // returns here.
      if (templateArgumentsInts[index].HasValue && templateArgumentsInts[index].Value == value)
      {
        return;
      }
      templateArgumentsInts[index] = value;
      templateArguments[index] = value.ToString();
      UpdateText();
    }

    public void ShowRawText(string text)
    {
      // Clearing stringID makes later UpdateText calls return early, so locale refreshes and
      // template changes do not overwrite the raw text.
      stringID = null;
      FindComponents();
      if (textComponent != null)
      {
        textComponent.Text = text;
      }
    }

    public void UpdateText()
    {
      if (string.IsNullOrEmpty(stringID))
      {
        return;
      }

      string text;
      if (templateArguments == null)
      {
        text = Locale.Instance.GetString(stringID);
      }
      else
      {
        // The array passed in is always the ten-slot array, so a template such as "{0} of {1}"
        // takes slots 0 and 1.
        text = Locale.Instance.Format(stringID, templateArguments);
      }

      if (textComponent != null)
      {
        textComponent.Text = text;
      }
    }

    public void UpdateFont()
    {
      // We don't want to do this in editor mode (we need Awake/Start)
      if (!Application.isPlaying)
      {
        return;
      }

      if (textComponent == null)
      {
        return;
      }

      LocaleFonts localeFonts;
      // Only runs while playing, because the check above returns otherwise.
      if (Application.isPlaying)
      {
        localeFonts = LocaleFonts.GetInstance();
      }
      else
      {
        localeFonts = UnityEngine.Object.FindObjectOfType<LocaleFonts>();
      }

      LocaleFonts.Settings settings = null;
      if (localeFonts != null)
      {
        settings = localeFonts.GetCurrentLocaleSettings();
      }

      if (settings == null)
      {
        // No settings so use defaults.
        if (fontOverridden)
        {
          textComponent.Font = originalFont.Value;
          textComponent.FontSize = originalFontSize;
          originalFont = null;
          originalFontSize = 0;
          fontOverridden = false;
        }
      }
      else
      {
        // Store original font (in case we need to reset it later)
        if (!fontOverridden)
        {
          originalFont = textComponent.Font;
          originalFontSize = textComponent.FontSize;
          fontOverridden = true;
        }

        int fontSize = Mathf.RoundToInt(settings.scale * originalFontSize);
        // Each wrapper applies only the field for its kind: UI Text and TextMesh take font, and
        // TMP_Text takes fontTMPro.
        textComponent.Font = new FontProxy { font = settings.font, fontTMPro = settings.fontTMPro };
        textComponent.FontSize = fontSize;
      }
    }

    /// <summary>
    /// Checks in order for UI Text, then TextMesh, then TMP_Text, and the first one found is used.
    /// If none is found, the error names the full hierarchy path, for example "Canvas/Panel/Label".
    /// </summary>
    private void FindComponents()
    {
      bool foundComponent = false;
      if (!foundComponent)
      {
        var textComponent = this.GetComponent<UnityEngine.UI.Text>();
        if (textComponent != null)
        {
          this.textComponent = new TextComponent(textComponent);
          foundComponent = true;
        }
      }

      if (!foundComponent)
      {
        var textMesh = this.GetComponent<UnityEngine.TextMesh>();
        if (textMesh != null)
        {
          this.textComponent = new TextMeshComponent(textMesh);
          foundComponent = true;
        }
      }

      if (!foundComponent)
      {
        var textMeshPro = this.GetComponent<TMPro.TMP_Text>();
        if (textMeshPro != null)
        {
          this.textComponent = new TextComponentTMPro(textMeshPro);
          foundComponent = true;
        }
      }

      if (!foundComponent)
      {
        var id = string.IsNullOrEmpty(stringID) ? "no string id set" : stringID;
        var path = gameObject.name;
        for (var parent = transform.parent; parent != null; parent = parent.parent)
        {
          path = parent.name + "/" + path;
        }
        Debug.LogErrorFormat("LocalizedText could not find a text or textmesh component on gameObject '{0}' (stringID: '{1}')",
          path, id);
      }
    }

    /// <summary>
    /// Carries both font kinds, so a single ITextComponent interface serves all three text types.
    /// </summary>
    private struct FontProxy
    {
      public Font font;
      public TMP_FontAsset fontTMPro;
    }

    /// <summary>
    /// Adapter that gives the three text component types a common text, font and size interface for
    /// UpdateText and UpdateFont.
    /// </summary>
    private interface ITextComponent
    {
      string Text { get; set; }
      FontProxy Font { get; set; }
      int FontSize { get; set; }
    }

    private sealed class TextComponent : ITextComponent
    {
      readonly Text textComponent;

      public TextComponent(Text text)
      {
        this.textComponent = text;
      }

      public string Text
      {
        get { return textComponent.text; }
        set { textComponent.text = value; }
      }

      public FontProxy Font
      {
        get { return new FontProxy { font = this.textComponent.font }; }
        set { textComponent.font = value.font; }
      }

      public int FontSize
      {
        get { return textComponent.fontSize; }
        set { textComponent.fontSize = value; }
      }
    }

    private sealed class TextMeshComponent : ITextComponent
    {
      readonly TextMesh textComponent;

      public TextMeshComponent(TextMesh text)
      {
        this.textComponent = text;
      }

      public string Text
      {
        get { return textComponent.text; }
        set { textComponent.text = value; }
      }

      public FontProxy Font
      {
        get { return new FontProxy { font = this.textComponent.font }; }
        set { textComponent.font = value.font; }
      }

      public int FontSize
      {
        get { return textComponent.fontSize; }
        set { textComponent.fontSize = value; }
      }
    }

    private sealed class TextComponentTMPro : ITextComponent
    {
      readonly TMP_Text textComponent;

      public TextComponentTMPro(TMP_Text text)
      {
        this.textComponent = text;
      }

      public string Text
      {
        get { return textComponent.text; }
        set { textComponent.text = value; }
      }

      public FontProxy Font
      {
        // TMP_Text has no legacy font, so only fontTMPro is filled in.
        get { return new FontProxy { font = null, fontTMPro = this.textComponent.font }; }
        set { textComponent.font = value.fontTMPro; }
      }

      public int FontSize
      {
        // TMP font sizes are floats, and the cast truncates them, so 14.7 becomes 14.
        get { return (int)textComponent.fontSize; }
        set { textComponent.fontSize = value; }
      }
    }
  }
}
