/*
 * Drives the menus end to end through a booted game host. Each test boots into its own temporary
 * data directory, optionally saving a profile first, then steers the simulated controller with
 * text commands such as point, press and release and waits for named game states. The helpers
 * build on each other: Click points and pulls the trigger, Until waits for a state and lets it
 * settle, ToWorlds and ToPlay reach world select or a playing level, and Pause opens the pause
 * screen before clicking. Assertions read posted audio event names, on-screen text, mixer volumes,
 * haptic pulse counts and the profile read back with PalazzoLoadSave.
 */
using System;
using System.IO;

using Example;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using static Game;

/// <summary>
/// Issue 5, the menus: privacy, world select, settings, level select, world change, story, pause.
/// </summary>
public sealed class MenuTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance gives each test its own save directory, which Dispose removes
    /// recursively.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "palazzo-menu-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Set by Boot, and every helper below needs Boot to have run first.
    /// </summary>
    Host host;

    public void Dispose()
    {
        Directory.Delete(data, true);
    }

    /// <summary>Boots with an owned copy (and a saved profile, if given) to the start screen.</summary>
    void Boot(PalazzoGameDataPersistent saved = null)
    {
        // The callback passed to Game.Boot writes the seeded profile. persistentDataPath is
        // pointed at data first so that TrySave writes into this test's directory.
        host = Game.Boot(data, true, () =>
        {
            if (saved != null)
            {
                Application.persistentDataPath = data;
                PalazzoLoadSave.TrySave(saved);
            }
        });
        // Two frames let the start screen settle before the first command.
        host.Frames(2);
    }

    void Until(string state)
    {
        // Waits for the named state, then two more frames so that state's menu is in place before
        // the next click.
        Game.Until(host, state);
        host.Frames(2);
    }

    void Click(string button)
    {
        // A failed point command fails the test here, instead of letting the trigger act on
        // whatever was pointed at before. Press and release each get their own frame so they are
        // seen as separate inputs.
        Assert.True(host.Run("point " + button));
        host.Frames(1);
        host.Run("press trigger");
        host.Frames(1);
        host.Run("release trigger");
        host.Frames(1);
    }

    void Press(string button)
    {
        host.Run("press " + button);
        host.Frames(1);
        host.Run("release " + button);
        host.Frames(1);
    }

    static int Posted(string name)
    {
        // Counts matches rather than testing for presence, so tests can check that a sound was
        // posted exactly once.
        return Fabric.EventManager.Instance.Posted.FindAll(e => e == name).Count;
    }

    static string Text(string name)
    {
        return Scenes.FindActive(name).GetComponent<TMPro.TextMeshPro>().text;
    }

    static float Volume(string group, string parameter)
    {
        // Reads the exposed mixer parameter. The tests expect -80 for a channel that is switched
        // off and 0 for one that is on.
        Ep<AudioMixerGroup>(group).audioMixer.GetFloat(parameter, out float value);
        return value;
    }

    // Starts at world select with the policy accepted and Beach-1 saved at the given stars.
    void ToWorlds(int stars = 0)
    {
        // With the policy already accepted the privacy screen is skipped, so PlayButton leads
        // straight to world select. One saved level with its star count is the only progress.
        var saved = new PalazzoGameDataPersistent { acceptedPrivacyPolicy = true };
        saved.levelGuid.Add("b7c1a3e0-beach-0001");
        saved.levelStarCount.Add(stars);
        Boot(saved);
        Click("PlayButton");
        Until("SelectWorld");
    }

    // Picks Beach-2 from the start scene and pages through its story.
    void ToPlay()
    {
        // One star on the first level lets LevelButton2 open. With zero stars the same button
        // reports a locked level.
        ToWorlds(1);
        Click("BeachButton");
        Until("SelectLevel");
        Click("LevelButton2");
        Until("ShowStory");
        // The story has two pages, so two clicks end it and play begins.
        Click("StoryNextButton");
        Click("StoryNextButton");
        Until("Play");
    }

    void Pause(string button)
    {
        Press("menu");
        Until("Pause");
        Click(button);
    }

    static int Pulses()
    {
        // Sums both hands, so a pulse on either controller counts.
        return SteamVR_Controller.Input(Host.RightDeviceIndex).HapticPulses.Count + SteamVR_Controller.Input(Host.LeftDeviceIndex).HapticPulses.Count;
    }

    [Fact]
    public void AcceptingThePrivacyPolicySavesItAndPlaysTheIntro()
    {
        // A fresh boot with no saved profile shows the privacy screen first.
        Boot();
        Click("PlayButton");
        Until("Privacy");
        Assert.StartsWith("We collect anonymous play statistics", Text("PolicyText"));
        Click("AcceptButton");
        Until("SelectWorld");
        Assert.True(PalazzoLoadSave.TryLoad(out var saved) && saved.acceptedPrivacyPolicy);
        // Accepting plays the intro, which shows up as a single pigBalloon event.
        Assert.Equal(1, Posted("pigBalloon"));
        // Rebooting into the same data directory must skip the privacy screen, which proves the
        // acceptance was persisted.
        Boot();
        Click("PlayButton");
        Until("SelectWorld");
    }

    [Fact]
    public void WorldSelectRefusesLockedOpensUnlockedAndSoundsAnUnlockOnce()
    {
        ToWorlds();
        // Cliff is locked in a fresh profile, so the click leaves the state unchanged and posts
        // LevelLocked once.
        Click("CliffButton");
        Assert.Equal("SelectWorld", Host.GameState());
        Assert.Equal(1, Posted("LevelLocked"));
        // Unlocks Cliff in the live profile only, not the save. A trip through settings and back
        // then returns to world select before Cliff is clicked again.
        Ep<PalazzoGameDataPersistent>("gameDataPersistent").worldUnlocked[(int)WorldType.Cliff] = true;
        Click("SettingsButton");
        Until("Settings");
        Click("SettingsBackButton");
        Until("SelectWorld");
        Click("CliffButton");
        Until("SelectLevel");
        Assert.Equal(WorldType.Cliff, Ep<LevelSelect>("levelSelect").world);
        Click("ExitToWorldSelectButton");
        Until("SelectWorld");
        // The unlock sound is posted once, even though world select was entered again twice after
        // the unlock.
        Assert.Equal(1, Posted("UnlockWorld"));
    }

    [Fact]
    public void SettingsToggleApplyAndSave()
    {
        ToWorlds();
        Click("SettingsButton");
        Until("Settings");
        // Each toggle flips one setting, and turning music and sound off drives their mixer groups
        // to -80.
        Click("MusicButton");
        Click("SoundButton");
        Assert.Equal(-80f, Volume("musicAudioGroup", "MusicVolume"));
        Assert.Equal(-80f, Volume("soundAudioGroup", "SoundVolume"));
        Click("HapticsButton");
        // The baseline is taken after haptics were switched off, so the next click must add no
        // pulse to either hand.
        var pulses = Pulses();
        Click("MusicButton");
        Assert.Equal(0f, Volume("musicAudioGroup", "MusicVolume"));
        Assert.Equal(pulses, Pulses());
        // Every toggle saves at once. The read-back has music back on and both sound and haptics
        // off.
        Assert.True(PalazzoLoadSave.TryLoad(out var saved) && saved.musicEnabled && !saved.soundEnabled && !saved.hapticsEnabled);
        Click("SettingsBackButton");
        Until("SelectWorld");
    }

    [Fact]
    public void SavedSoundSettingsApplyAtStart()
    {
        // Only music is disabled in the saved profile. Sound keeps the configured default volume,
        // so the saved settings are applied at boot without visiting the settings screen.
        Boot(new PalazzoGameDataPersistent { musicEnabled = false });
        Assert.Equal(-80f, Volume("musicAudioGroup", "MusicVolume"));
        Assert.Equal(Ep<float>("defaultSoundVolume"), Volume("soundAudioGroup", "SoundVolume"));
    }

    [Fact]
    public void LevelSelectLocksNamesStarsExitsAndPlacesTheLevel()
    {
        ToWorlds();
        Click("BeachButton");
        Until("SelectLevel");
        Click("LevelButton2");
        // A locked level shows its number with a masked name and posts LevelLocked without leaving
        // level select.
        Assert.Equal("2. ?????", Text("LevelName"));
        Assert.Equal(1, Posted("LevelLocked"));
        Assert.Equal("SelectLevel", Host.GameState());
        // Two stars on the first level in the live profile. After world select is rebuilt it shows
        // 2/6 for the world, and level 1 shows two lit stars and one dark star.
        Ep<PalazzoGameDataPersistent>("gameDataPersistent").levelStarCount[0] = 2;
        Click("ExitToWorldSelectButton");
        Until("SelectWorld");
        Assert.Equal("2/6", Ep<WorldSelect>("worldSelect").worldButtons[0].starCountText.text);
        Click("BeachButton");
        Until("SelectLevel");
        var stars = Ep<LevelSelect>("levelSelect").levelButtons[0].levelStars;
        Assert.Equal(new[] { "LitStar", "LitStar", "DarkStar" }, Array.ConvertAll(stars, s => s.meshRenderer.sharedMaterial.name));
        // Held still on a button, it stays hovered: the hover push is a few centimetres.
        Assert.True(host.Run("point LevelButton1"));
        host.Frames(1);
        int side = Host.MenuHandSide();
        Vector3 hand = SteamVR_Controller.Input(side == 0 ? Host.RightDeviceIndex : Host.LeftDeviceIndex).transform.pos;
        // Invariant formatting keeps dots as decimal separators whatever the machine's culture.
        // Sending the hand's own pose pins it in place for the next 40 frames.
        host.Run(FormattableString.Invariant($"hand {(side == 0 ? "right" : "left")} {hand.x} {hand.y} {hand.z}"));
        int hovers = Posted("hoover");
        host.Frames(40);
        Assert.Equal(hovers, Posted("hoover"));
        Assert.True(host.Run("point LevelButton2"));
        host.Frames(2);
        // Level 2 is now unlocked by the two stars, so hovering it shows its real name.
        Assert.Equal("2. Powder Keg", Text("LevelName"));
        // Placing a level leads to the Start state.
        Click("PlaceLevelButton");
        Until("Start");
        Click("PlayButton");
        Until("SelectWorld");
        Click("BeachButton");
        Until("SelectLevel");
        // The P key reaches Start from level select, as PlaceLevelButton does.
        host.Run("key P");
        Until("Start");
    }

    [Fact]
    public void ALevelInAnotherWorldSwapsTheWorldsBehindAFadeThenPagesItsStoryOncePerRun()
    {
        ToWorlds(1);
        Click("BeachButton");
        Until("SelectLevel");
        Click("LevelButton2");
        // Samples every frame until the story shows and records whether the start scene was
        // unloaded and the beach scene loaded while the fade was fully black.
        var fade = UnityEngine.Object.FindObjectOfType<CameraFadeComponent>();
        bool swappedInBlack = false;
        // Capped at 300 frames, so a stuck transition ends in the assertions instead of looping
        // forever.
        for (int i = 0; i < 300 && Host.GameState() != "ShowStory"; ++i)
        {
            host.Frames(1);
            swappedInBlack |= fade.currentAlpha == 1f && !SceneManager.GetSceneByName("AdditiveVRStart").isLoaded && SceneManager.GetSceneByName("AdditiveVRBeach").isLoaded;
        }
        Until("ShowStory");
        Assert.True(swappedInBlack);
        // The waterloopR event must have been posted during the world change.
        Assert.Contains("waterloopR", Fabric.EventManager.Instance.Posted);
        host.Frames(30);
        // Thirty frames later the fade has cleared back to transparent.
        Assert.Equal(0f, fade.currentAlpha);

        Assert.Equal("The pigs have been hoarding TNT on the beach!", Text("StoryText"));
        Click("StoryNextButton");
        Assert.Equal("Boom? Boom. Hee hee hee.", Text("StoryText"));
        Assert.Equal("ShowStory", Host.GameState());
        Click("StoryNextButton");
        // Leaving the last story page spawns the level.
        Until("SpawnLevel");
        Until("Play");
        Pause("PauseLevelSelectButton");
        Until("SelectLevel");
        // Choosing the same level again in this run goes straight to SpawnLevel, without showing
        // the story a second time.
        Click("LevelButton2");
        Until("SpawnLevel");
    }

    [Fact]
    public void AWorldSwitchTakesTheOldEnvironmentAway()
    {
        ToWorlds();
        Click("BeachButton");
        Until("SelectLevel");
        Click("LevelButton1");
        Until("Play");
        Pause("PauseLevelSelectButton");
        Until("SelectLevel");
        // Selecting global index 2 from a beach level lands in the cliff world, as the environment
        // checks below show.
        SelectLevel(2);
        Until("Play");
        // Only the new world's environment remains. The start and beach environments are gone.
        Assert.Null(Scenes.FindActive("StartEnvironment"));
        Assert.Null(Scenes.FindActive("BeachEnvironment"));
        Assert.NotNull(Scenes.FindActive("CliffEnvironment"));

        var slingshot = Ep<PalazzoComponentSlingshot>("slingshot");
        HoldPouchAtRightHand(host);
        Game.Until(host, () => slingshot.isRubberbandInGrabRange, 300);
        // Baseline count of beach impact sounds. A shot in the cliff world must raise only the
        // cliff impact count.
        int beach = Posted("world/beach/impact");
        host.Run("press trigger");
        host.Frames(1);
        // Moves the held pouch back before release, so the bird is launched.
        host.Run("hand right 0.25 1.1 -0.3");
        host.Frames(2);
        host.Run("release trigger");
        Game.Until(host, () => Posted("world/cliff/impact") > 0, 300);
        Assert.Equal(beach, Posted("world/beach/impact"));
    }

    [Fact]
    public void PauseStopsTimeNamesTheLevelResumesAndLeaves()
    {
        ToPlay();
        Press("menu");
        Until("Pause");
        // Pausing sets timeScale to 0, and resuming sets it back to 1.
        Assert.Equal(0f, Time.timeScale);
        var pause = Ep<PauseScreen>("pauseScreen");
        Assert.Equal("2. Powder Keg", pause.levelName.text);
        Assert.Equal("Hit the TNT to blow the pigs off their perch.", pause.levelDescription.text);
        // The next-level button on the pause screen is disabled here.
        Assert.False(Scenes.FindActive("PauseNextLevelButton").GetComponent<ScoreboardButton>().isEnabled);
        // The menu button closes the pause screen as well as opening it.
        Press("menu");
        Until("Play");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Scenes.FindActive("PauseScreen"));
        Pause("PauseCloseButton");
        Until("Play");
        Assert.Null(Scenes.FindActive("PauseScreen"));
        // Retry respawns the level and then returns to play.
        Pause("PauseRetryButton");
        Until("SpawnLevel");
        Until("Play");
        Pause("PauseLevelSelectButton");
        Until("SelectLevel");
    }

    [Fact]
    public void TheMenuButtonReplacesAMenuOnceTheHeadTurnedAway()
    {
        ToPlay();
        Pause("PauseLevelSelectButton");
        Until("SelectLevel");
        Click("ExitToWorldSelectButton");
        Until("SelectWorld");
        var menu = Scenes.FindActive("WorldSelect");
        var before = menu.position;
        Press("menu");
        // While the head still faces the menu, pressing menu leaves the menu where it is.
        Assert.Equal(before, menu.position);
        // After the head moves away, the next menu press repositions the menu.
        host.Run("head 4 1.7 2");
        Press("menu");
        Assert.NotEqual(before, menu.position);
    }
}
