// Stand-in for the engine's Texture2D (UnityEngine): keeps its pixels (blank, since nothing renders) and encodes them as real PNG, JPG and EXR files.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SkiaSharp;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Only two of the engine's flags exist here; its compression flags (ZIP, RLE, PIZ) are
        /// missing, so every file this stub writes is uncompressed.
        /// </summary>
        [Flags]
        public enum EXRFlags
        {
            None = 0,
            OutputAsFloat = 1,
        }

        // RGBA per pixel, row 0 at the bottom as in the engine.
        private readonly float[] pixels;

        /// <summary>
        /// mipChain is ignored and only one level of pixels is kept, where the engine also
        /// allocates a mip chain; ReadPixels and Apply likewise ignore their mipmap arguments.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width;
            base.height = height;
            format = textureFormat;
            pixels = new float[width * height * 4];
            if (!HasAlpha)
            {
                for (int i = 3; i < pixels.Length; i += 4)
                {
                    pixels[i] = 1f;
                }
            }
        }

        public TextureFormat format { get; private set; }
        public override int width { get { return base.width; } set { throw new InvalidOperationException("Texture2D.width cannot be set."); } }
        public override int height { get { return base.height; } set { throw new InvalidOperationException("Texture2D.height cannot be set."); } }

        private bool HasAlpha { get { return format != TextureFormat.RGB24; } }
        private bool IsFloat { get { return format == TextureFormat.RGBAHalf || format == TextureFormat.RGBAFloat; } }

        // Copies the rectangle from the active render texture (or the screen when none is active). Nothing is ever
        // drawn into either, so the copied pixels are blank: transparent black.
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            // With no active render texture the source is treated as unbounded, whereas the engine
            // reads from the screen, whose size limits the rectangle.
            int sourceWidth = RenderTexture.active != null ? RenderTexture.active.width : int.MaxValue;
            int sourceHeight = RenderTexture.active != null ? RenderTexture.active.height : int.MaxValue;
            int w = (int)source.width;
            int h = (int)source.height;
            for (int y = 0; y < h; y++)
            {
                int sy = (int)source.y + y;
                int ty = destY + y;
                if (sy < 0 || sy >= sourceHeight || ty < 0 || ty >= height)
                {
                    continue;
                }
                for (int x = 0; x < w; x++)
                {
                    int sx = (int)source.x + x;
                    int tx = destX + x;
                    if (sx < 0 || sx >= sourceWidth || tx < 0 || tx >= width)
                    {
                        continue;
                    }
                    int i = (ty * width + tx) * 4;
                    pixels[i] = 0f;
                    pixels[i + 1] = 0f;
                    pixels[i + 2] = 0f;
                    pixels[i + 3] = HasAlpha ? 0f : 1f;
                }
            }
        }

        /// <summary>
        /// Nothing is uploaded, and makeNoLongerReadable is ignored, so the pixels stay readable
        /// and encodable afterwards, unlike the engine, where they could no longer be read or
        /// encoded.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }

        public byte[] EncodeToPNG()
        {
            return Encode(SKEncodedImageFormat.Png, 100, HasAlpha);
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            return Encode(SKEncodedImageFormat.Jpeg, Math.Max(1, Math.Min(100, quality)), false);
        }

        private byte[] Encode(SKEncodedImageFormat fileFormat, int quality, bool withAlpha)
        {
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                int sourceRow = (height - 1 - y) * width * 4;
                for (int x = 0; x < width * 4; x++)
                {
                    float value = (x & 3) == 3 && !withAlpha ? 1f : pixels[sourceRow + x];
                    rgba[y * width * 4 + x] = (byte)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
                }
            }
            using (SKBitmap bitmap = new SKBitmap(width, height, SKColorType.Rgba8888, withAlpha ? SKAlphaType.Unpremul : SKAlphaType.Opaque))
            {
                IntPtr target = bitmap.GetPixels();
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(rgba, y * width * 4, target + y * bitmap.RowBytes, width * 4);
                }
                using (SKData data = bitmap.Encode(fileFormat, quality))
                {
                    return data.ToArray();
                }
            }
        }

        // A single-part scanline OpenEXR file, uncompressed, one line per chunk, channels A (if any), B, G, R as HALF
        // (or FLOAT with OutputAsFloat). Only float textures can be written, as in the engine.
        public byte[] EncodeToEXR(EXRFlags flags = EXRFlags.None)
        {
            if (!IsFloat)
            {
                Debug.LogError("EncodeToEXR: unsupported texture format " + format + "; use a float format.");
                return null;
            }
            bool asFloat = (flags & EXRFlags.OutputAsFloat) != 0;
            int sampleSize = asFloat ? 4 : 2;
            // Channels in the alphabetical order EXR requires, with their RGBA component index.
            string[] names = HasAlpha ? new[] { "A", "B", "G", "R" } : new[] { "B", "G", "R" };
            int[] components = HasAlpha ? new[] { 3, 2, 1, 0 } : new[] { 2, 1, 0 };

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream, Encoding.ASCII))
            {
                writer.Write(20000630);
                writer.Write(2);

                MemoryStream channelList = new MemoryStream();
                using (BinaryWriter list = new BinaryWriter(channelList, Encoding.ASCII, true))
                {
                    foreach (string channel in names)
                    {
                        WriteName(list, channel);
                        list.Write(asFloat ? 2 : 1);
                        list.Write(0);
                        list.Write(1);
                        list.Write(1);
                    }
                    list.Write((byte)0);
                }
                WriteAttribute(writer, "channels", "chlist", channelList.ToArray());
                WriteAttribute(writer, "compression", "compression", new byte[] { 0 });
                byte[] window = Ints(0, 0, width - 1, height - 1);
                WriteAttribute(writer, "dataWindow", "box2i", window);
                WriteAttribute(writer, "displayWindow", "box2i", window);
                WriteAttribute(writer, "lineOrder", "lineOrder", new byte[] { 0 });
                WriteAttribute(writer, "pixelAspectRatio", "float", BitConverter.GetBytes(1f));
                WriteAttribute(writer, "screenWindowCenter", "v2f", new byte[8]);
                WriteAttribute(writer, "screenWindowWidth", "float", BitConverter.GetBytes(1f));
                writer.Write((byte)0);

                int lineSize = width * names.Length * sampleSize;
                long firstChunk = stream.Position + 8L * height;
                for (int y = 0; y < height; y++)
                {
                    writer.Write((ulong)(firstChunk + (long)y * (8 + lineSize)));
                }
                for (int y = 0; y < height; y++)
                {
                    writer.Write(y);
                    writer.Write(lineSize);
                    // EXR's first line is the top of the image; the texture's first row is its bottom.
                    int row = (height - 1 - y) * width * 4;
                    foreach (int component in components)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            float value = pixels[row + x * 4 + component];
                            if (asFloat)
                            {
                                writer.Write(value);
                            }
                            else
                            {
                                writer.Write((Half)value);
                            }
                        }
                    }
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        private static void WriteName(BinaryWriter writer, string name)
        {
            writer.Write(Encoding.ASCII.GetBytes(name));
            writer.Write((byte)0);
        }

        private static void WriteAttribute(BinaryWriter writer, string name, string type, byte[] value)
        {
            WriteName(writer, name);
            WriteName(writer, type);
            writer.Write(value.Length);
            writer.Write(value);
        }

        private static byte[] Ints(params int[] values)
        {
            byte[] bytes = new byte[values.Length * 4];
            for (int i = 0; i < values.Length; i++)
            {
                BitConverter.GetBytes(values[i]).CopyTo(bytes, i * 4);
            }
            return bytes;
        }
    }
}
