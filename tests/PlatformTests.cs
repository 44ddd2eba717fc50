/*
 * Checks how the game starts and behaves on its platform: entitlement, loading the save file,
 * recentering, focus loss, fading when the head is inside geometry, the DRM check and the AR room.
 * Most tests boot a host into a fresh temporary directory, optionally writing PalazzoGameData.json
 * there first, and drive it with text commands. The DRM and AR tests reset the host state and set
 * up their objects directly.
 */
using System;
using System.IO;

using Example;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using static EngineJobTests;
using static Game;
using Object = UnityEngine.Object;

// Issue 4: starting the game (entitlement, save data, recenter, focus, head fade, DRM, AR room).
public sealed class PlatformTests : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory creates the directory at once, with a random suffix after the given
    /// prefix.
    /// </summary>
    readonly string data = Directory.CreateTempSubdirectory("palazzo-{profile}-").FullName;

    public void Dispose() => Directory.Delete(data, true);

    Host Boot(bool owned = false, string save = null)
    {
        // The callback writes the raw save text, even invalid JSON, into the data directory. owned
        // defaults to false, so entitlement is denied unless a test asks for it.
        Host host = Game.Boot(data, owned, () => { if (save != null) File.WriteAllText(Path.Combine(data, "PalazzoGameData.json"), save); });
        host.Frames(5);
        return host;
    }

    static void Click(Host host, string button)
    {
        // Every command must succeed, and the waits give pointing, pressing and releasing two
        // frames each.
        foreach (string c in new[] { "point " + button, "wait 2", "press trigger", "wait 2", "release trigger", "wait 2" }) Assert.True(host.Run(c));
    }

    [Fact]
    public void PlayWithoutOwnershipQuits()
    {
        Host host = Boot();
        Click(host, "PlayButton");
        Assert.Equal("NoEntitlement", Host.GameState());
        Assert.Equal("This account does not own the game. Get it from the store to play.", Scenes.FindActive("Message").GetComponent<TMPro.TextMeshPro>().text);
        // Quitting is requested after 2.8 seconds but by 3.1 seconds, so these two steps pin it
        // near three seconds after the message.
        host.Seconds(2.8f);
        Assert.False(Application.quitRequested);
        host.Seconds(0.3f);
        Assert.True(Application.quitRequested);

        // Booting again with ownership reaches the privacy screen instead.
        Click(Boot(true), "PlayButton");
        Assert.Equal("Privacy", Host.GameState());
    }

    static PalazzoGameDataPersistent Profile() => Ep<PalazzoGameDataPersistent>("gameDataPersistent");

    [Fact]
    public void MissingOrUnreadableSaveGivesAFreshProfileAndASavedOneIsReadBack()
    {
        // A missing file and unparsable JSON both give a fresh profile: policy not accepted, no
        // levels and five world flags.
        foreach (string save in new[] { null, "{not json" })
        {
            Boot(false, save);
            Assert.Equal((false, 0, 5), (Profile().acceptedPrivacyPolicy, Profile().levelGuid.Count, Profile().worldUnlocked.Length));
        }
        // A saved worldUnlocked array with one element still comes back with five entries, while
        // the other saved fields are kept.
        Boot(false, "{\"acceptedPrivacyPolicy\":true,\"levelGuid\":[\"g\"],\"levelStarCount\":[3],\"worldUnlocked\":[true]}");
        Assert.Equal((true, "g", 3, 5), (Profile().acceptedPrivacyPolicy, Profile().levelGuid[0], Profile().levelStarCount[0], Profile().worldUnlocked.Length));
    }

    [Fact]
    public void SecondaryMenuRecenters()
    {
        Host host = Boot();
        int before = Valve.VR.OpenVR.System.RecenterCount;
        host.Run("press menu2");
        host.Frames(2);
        // The secondary menu button recenters the OpenVR system exactly once.
        Assert.Equal(before + 1, Valve.VR.OpenVR.System.RecenterCount);
    }

    [Fact]
    public void FocusLossMutesAndPausesIntroAndPlay()
    {
        Host host = Boot(true, "{\"acceptedPrivacyPolicy\":true}");
        Click(host, "PlayButton");
        PlayableDirector intro = Object.FindObjectOfType<IntroComponent>().timeLine;
        var mixer = Object.FindObjectOfType<AudioMixer>();
        // Losing focus mutes music and sound to -70, stops time and pauses the intro timeline.
        // Regaining focus restores 0, 0, 1 and Playing.
        foreach (bool focus in new[] { false, true })
        {
            Engine.SetFocus(focus);
            host.Frames(1);
            mixer.GetFloat("MusicVolume", out float music);
            mixer.GetFloat("SoundVolume", out float sound);
            Assert.Equal(focus ? (0f, 0f, 1f, PlayState.Playing) : (-70f, -70f, 0f, PlayState.Paused), (music, sound, Time.timeScale, intro.state));
        }
        SelectLevel(0);
        Until(host, "Play");
        foreach (bool focus in new[] { false, true })
        {
            // During play, losing focus moves to the Pause state, and regaining focus resumes
            // play.
            Engine.SetFocus(focus);
            host.Frames(1);
            Assert.Equal(focus ? ("Play", 1f) : ("Pause", 0f), (Host.GameState(), Time.timeScale));
        }
    }

    [Fact]
    public void HeadInFadeGeometryFadesOutAndIn()
    {
        Host host = Boot();
        var fade = Object.FindObjectOfType<CameraFadeComponent>();
        // The rock's position is converted into camera-root space, the space the head command is
        // given in.
        Vector3 rock = Scenes.CameraRoot.InverseTransformPoint(Scenes.FindActive("BigRock").position);
        host.Run(FormattableString.Invariant($"head {rock.x} {rock.y} {rock.z}"));
        // After 0.6 seconds inside the rock the fade is fully opaque. Back at the origin it is
        // clear again after the same time.
        host.Seconds(0.6f);
        Assert.Equal(1f, fade.currentAlpha);
        host.Run("head 0 1.7 0");
        host.Seconds(0.6f);
        Assert.Equal(0f, fade.currentAlpha);
    }

    [Fact]
    public void CheckDrmLogsAndQuits()
    {
        Host.ResetAll();
        var log = new StringWriter();
        TextWriter stdout = Console.Out;
        // Captures console output to check the DRM message. stdout is restored before the asserts
        // run.
        Console.SetOut(log);
        new GameObject("drm").AddComponent<DRMHandler>().CheckDRM();
        Console.SetOut(stdout);
        Assert.Contains("SteamAPI not initialized", log.ToString());
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void SteamArRoomMovesUnderWorldRootAndReportsImpacts()
    {
        Host.ResetAll();
        var host = new Host(TextWriter.Null);
        host.Boot(data, true);
        Until(host, "Start");
        // The AR platform is the one selected, and its room sits under WorldRoot.
        Assert.IsType<SteamARPlatform>(Object.FindObjectOfType<PalazzoPlatform>());
        Transform room = Scenes.FindActive("ARRoom");
        Assert.Same(Scenes.WorldRoot, room.parent);

        var block = Add<PalazzoComponentLevelBlock>("block", 2f);
        block.gameObject.AddComponent<BoxCollider>();
        block.gameObject.AddComponent<Rigidbody>();
        var queue = Ep<WorldImpactQueue>("worldImpactQueue");
        // Waits up to 60 frames for the new rigid block to hit something and queue an impact. That
        // impact must belong to the block and the room's transform.
        Until(host, () => queue.Size > 0, 60);
        Assert.Equal((block, room), (queue.Buffer[0].levelBlock, queue.Buffer[0].worldImpactComponent.transform));
    }
}
