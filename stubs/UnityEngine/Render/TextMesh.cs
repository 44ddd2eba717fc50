// Stand-in for the engine's TextMesh (UnityEngine): 3D text whose text, font and size are plain values.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
    }
}
