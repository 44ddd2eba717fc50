// Stand-in for the engine's Resources and TextAsset (UnityEngine): reads <program folder>/Resources/<path>.* from disk.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        [NonSerialized] private readonly byte[] data;

        internal TextAsset(byte[] data)
        {
            this.data = data;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(data); }
        }

        public byte[] bytes
        {
            get { return (byte[])data.Clone(); }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        // Searches the "Resources" folder beside the program.
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Only TextAsset or a base type of it can load here, and any other requested type
            // gives null; Unity loads any asset type found in a Resources folder.
            if (string.IsNullOrEmpty(path) || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                return null;
            }
            string baseDir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string full = Path.Combine(baseDir, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            string file = Path.GetFileName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string candidate in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(candidate) == file && !candidate.EndsWith(".meta", StringComparison.Ordinal))
                {
                    TextAsset asset = new TextAsset(File.ReadAllBytes(candidate));
                    asset.name = file;
                    return asset;
                }
            }
            return null;
        }
    }
}
