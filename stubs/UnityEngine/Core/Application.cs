// Stand-in for the engine's Application, SystemLanguage and SystemInfo (UnityEngine): player values, quit request, device id.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        private static string persistentPath;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Raised for every Debug line (text, stack trace or "", type).
        public static event LogCallback logMessageReceived;

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isFocused { get; internal set; } = true;

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static string version { get; set; } = "1.0";

        public static string productName { get; set; } = "Game";

        public static string companyName { get; set; } = "";

        public static string dataPath
        {
            get { return AppContext.BaseDirectory; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        // Settable by the host; by default a folder under the system temp directory. Created on first read.
        public static string persistentDataPath
        {
            get
            {
                if (string.IsNullOrEmpty(persistentPath))
                {
                    persistentPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn", "persistent");
                }
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set { persistentPath = value; }
        }

        public static string temporaryCachePath
        {
            get { return Path.GetTempPath(); }
        }

        // Set by Quit(); the host ends its loop when it sees it.
        public static bool quitRequested { get; set; }

        public static void Quit()
        {
            quitRequested = true;
        }

        public static void Quit(int exitCode)
        {
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("[OpenURL] " + url);
        }

        internal static void RaiseLog(string text, string stack, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(text, stack, type);
            }
        }

        internal static void ResetState()
        {
            persistentPath = null;
            quitRequested = false;
            isFocused = true;
            systemLanguage = SystemLanguage.English;
            targetFrameRate = -1;
        }
    }

    public enum SystemLanguage
    {
        Afrikaans = 0,
        Arabic = 1,
        Basque = 2,
        Belarusian = 3,
        Bulgarian = 4,
        Catalan = 5,
        Chinese = 6,
        Czech = 7,
        Danish = 8,
        Dutch = 9,
        English = 10,
        Estonian = 11,
        Faroese = 12,
        Finnish = 13,
        French = 14,
        German = 15,
        Greek = 16,
        Hebrew = 17,
        Icelandic = 19,
        Indonesian = 20,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Latvian = 24,
        Lithuanian = 25,
        Norwegian = 26,
        Polish = 27,
        Portuguese = 28,
        Romanian = 29,
        Russian = 30,
        SerboCroatian = 31,
        Slovak = 32,
        Slovenian = 33,
        Spanish = 34,
        Swedish = 35,
        Thai = 36,
        Turkish = 37,
        Ukrainian = 38,
        Vietnamese = 39,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42,
        Hungarian = 18
    }

    public static class SystemInfo
    {
        private static string deviceId;

        // SHA-1 (hex) of /etc/machine-id, or of the machine name where that file is missing: stable for the machine.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                {
                    string seed = null;
                    try
                    {
                        if (File.Exists("/etc/machine-id"))
                        {
                            seed = File.ReadAllText("/etc/machine-id").Trim();
                        }
                    }
                    catch (Exception)
                    {
                        seed = null;
                    }
                    if (string.IsNullOrEmpty(seed))
                    {
                        seed = Environment.MachineName;
                    }
                    byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                    deviceId = Convert.ToHexString(hash).ToLowerInvariant();
                }
                return deviceId;
            }
        }

        public static string deviceName
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }
}
