// Stand-in for the engine's Sprite and Font assets (UnityEngine): named objects with no image or glyph data.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
    }

    public class Font : Object
    {
    }
}
