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

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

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

        // Set by Quit(); the host ends its loop when it sees it.
        public static bool quitRequested { get; set; }

        public static void Quit()
        {
            quitRequested = true;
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
            systemLanguage = SystemLanguage.English;
        }
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Russian = 30,
        Spanish = 34,
        ChineseTraditional = 41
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
    }
}
