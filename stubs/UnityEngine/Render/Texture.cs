// Stand-in for the engine's Texture and RenderTexture (UnityEngine): sized targets that nothing renders into.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32,
        ARGBFloat,
    }

    public enum TextureFormat
    {
        RGB24,
        RGBA32,
        RGBAHalf,
        RGBAFloat,
    }

    public class Texture : Object
    {
        /// <summary>
        /// Plain settable values on a base Texture here, whereas the engine's base setters throw.
        /// </summary>
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        static RenderTexture()
        {
            Engine.Resetting += () => active = null;
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }
}
