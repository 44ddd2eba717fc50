// Stand-in for TextMesh Pro's text components and font asset (TMPro): text, alpha, font and size are plain values.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    public class TMP_Text : Graphic
    {
        public string text = "";
        public TMP_FontAsset font;
        public float fontSize = 36f;

        // The alpha of the text colour.
        public float alpha
        {
            get { return color.a; }
            set { color.a = value; }
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
