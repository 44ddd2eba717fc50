using System;
using System.IO;

using UnityEngine;

/// <summary>
/// Keeps the player's profile as JSON in one file under Application.persistentDataPath. Loading
/// gives a new profile object; callers load once and then share that object.
/// </summary>
public static class PalazzoLoadSave {
    const string FILE_NAME = "PalazzoGameData.json";

    static string FilePath => Path.Combine(Application.persistentDataPath, FILE_NAME);

    public static bool HasData() {
        return File.Exists(FilePath);
    }

    /// <summary>
    /// False, with data null, when the file is missing or cannot be read as a profile. A loaded
    /// profile always has a worldUnlocked slot for every WorldType value.
    /// </summary>
    public static bool TryLoad(out PalazzoGameDataPersistent data) {
        data = null;
        try {
            if (!File.Exists(FilePath)) {
                return false;
            }

            data = JsonUtility.FromJson<PalazzoGameDataPersistent>(File.ReadAllText(FilePath));
        }
        catch (Exception e) {
            PalazzoDebug.Warn($"[PalazzoLoadSave::TryLoad] cannot read '{FilePath}' ({e.GetType().Name})");
            data = null;
            return false;
        }

        if (data == null) {
            return false;
        }

        var worldCount = Enum.GetValues(typeof(WorldType)).Length;
        // Array.Resize makes a new array from null, and pads a short one with false.
        if (data.worldUnlocked == null || data.worldUnlocked.Length < worldCount) {
            var worldUnlocked = data.worldUnlocked;
            Array.Resize(ref worldUnlocked, worldCount);
            data.worldUnlocked = worldUnlocked;
        }

        return true;
    }

    /// <summary>
    /// The message logged on failure names only the exception type.
    /// </summary>
    public static bool TrySave(PalazzoGameDataPersistent data) {
        try {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonUtility.ToJson(data));
            return true;
        }
        catch (Exception e) {
            PalazzoDebug.Error($"[PalazzoLoadSave::TrySave] cannot write '{FilePath}' ({e.GetType().Name})");
            return false;
        }
    }
}
