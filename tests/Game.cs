using System;
using System.IO;
using System.Reflection;

using Example;
using UnityEngine;

/// <summary>What the game tests share: booting to the start screen, running until a state, and the entry point's private parts.</summary>
static class Game
{
    public const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

    public static PalazzoEntryPoint EntryPoint => UnityEngine.Object.FindObjectOfType<PalazzoEntryPoint>();

    /// <summary>A fresh start (owning the app or not) on the data folder, up to the start screen; setup runs before the boot.</summary>
    public static Host Boot(string data, bool owned, Action setup = null)
    {
        Host.ResetAll();
        Steamworks.SteamApps.SetSubscribedForTest(owned);
        setup?.Invoke();
        var host = new Host(TextWriter.Null);
        host.Boot(data);
        Until(host, "Start");
        return host;
    }

    public static void Until(Host host, string state, int frames = 600)
    {
        Run(host, () => Host.GameState() == state, frames);
        Assert.Equal(state, Host.GameState());
    }

    public static void Until(Host host, Func<bool> done, int frames) => Assert.True(Run(host, done, frames));

    static bool Run(Host host, Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); ++i) host.Frames(1);
        return done();
    }

    public static T Ep<T>(string field) => (T)typeof(PalazzoEntryPoint).GetField(field, Any).GetValue(EntryPoint);

    /// <summary>Holds the slingshot (left hand) so that its pouch is at the pulling right hand, as a player does to grab.</summary>
    public static void HoldPouchAtRightHand(Host host)
    {
        Vector3 pouch = Scenes.CameraRoot.InverseTransformPoint(Ep<PalazzoComponentSlingshot>("slingshot").projectileLocation.position);
        Vector3 p = SteamVR_Controller.Input(Host.LeftDeviceIndex).transform.pos + SteamVR_Controller.Input(Host.RightDeviceIndex).transform.pos - pouch;
        Assert.True(host.Run(FormattableString.Invariant($"hand left {p.x} {p.y} {p.z}")));
        host.Frames(1);
    }

    /// <summary>Picks a level the way level select's callback does.</summary>
    public static void SelectLevel(int levelIndex) => typeof(PalazzoEntryPoint).GetMethod("OnClickSelectLevel", Any).Invoke(EntryPoint, new object[] { levelIndex });
}
