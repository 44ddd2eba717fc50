using System.IO;
using UnityEngine;
using Steamworks;

public sealed class DRMHandler: MonoBehaviour {
    public DRMHandler() { }

    public void CheckDRM() {
        SteamDRMCheck();
    }

    /// <summary>
    /// Removing steam_appid.txt makes RestartAppIfNecessary relaunch through Steam when started
    /// directly; if it cannot be removed the game quits instead of continuing.
    /// </summary>
    static private void DeleteSteamAppID() {
        // In the editor the file is left in place so SteamAPI.Init can find the app id.
        if (Application.isEditor) {
            return;
        }
        if (File.Exists("steam_appid.txt")) {
            try {
                File.Delete("steam_appid.txt");
            } catch (System.Exception e) {
                Debug.Log(e.Message);
            }
            if (File.Exists("steam_appid.txt")) {
                Debug.LogError("Cannot delete steam_appid.txt. Quitting...");
                Application.Quit();
            }
        }
    }

    static private void SteamDRMCheck() {
        DeleteSteamAppID();

        try {
            // Returns true when the process was not started by Steam; Steam then starts the game
            // again, so this instance must quit.
            if(SteamAPI.RestartAppIfNecessary(new AppId_t(0u))){ // Steam app id placeholder
                Debug.Log("Did not launch through Steam, launching through Steam.");
                Application.Quit();
                return;
            }
        }catch(System.DllNotFoundException e) {
            // We catch this exception here, as this is the first place where we require the Steamworks library.
            Debug.LogError("[Steamworks.NET] Could not load [lib]steam_api.dll/so/dylib. It's likely not in the correct location. Refer to the README for more details.\n" + e);
            Application.Quit();
            return;
        }

        // Initializes the Steamworks API.
        // If this returns false then this indicates one of the following conditions:
        // [*] The Steam client isn't running. A running Steam client is required to provide implementations of the various Steamworks interfaces.
        // [*] The Steam client couldn't determine the App ID of game. If you're running your application from the executable or debugger directly then you must have a [code-inline]steam_appid.txt[/code-inline] in your game directory next to the executable, with your app ID in it and nothing else. Steam will look for this file in the current working directory. If you are running your executable from a different directory you may need to relocate the [code-inline]steam_appid.txt[/code-inline] file.
        // [*] Your application is not running under the same OS user context as the Steam client, such as a different user or administration access level.
        // [*] Ensure that you own a license for the App ID on the currently active Steam account. Your game must show up in your Steam library.
        // [*] Your App ID is not completely set up, i.e. in Release State: Unavailable, or it's missing default packages.
        // Valve's documentation for this is located here:
        // https://partner.steamgames.com/documentation/getting_started#appid
        if (!SteamAPI.Init()) {
            Debug.Log("SteamAPI not initialized, quits");
            Application.Quit();
        }
    }
}
