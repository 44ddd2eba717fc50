/*
 * Boots the game through Host on a fresh data folder and steps it frame by frame, checking that
 * the splash's warmup progress never goes back and that the main scene is loaded beside the splash
 * at some point. Once the state reads Start, it checks the loaded scenes, the active start screen
 * and play button, and that the music start event was posted. It then points at the play button
 * and measures the menu hand's world position against it.
 */
using System;
using System.IO;

using Example;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Issue 4, the Start job: the splash shows the loading progress, hands over to the start world,
/// and the game waits on its start screen with the music playing.
/// </summary>
public sealed class StartTests
{
    [Fact]
    public void BootShowsProgressThenTheStartScreenWithMusic()
    {
        // Static state from earlier tests is cleared first, and the unique folder name keeps this
        // run's data apart from any other.
        Host.ResetAll();
        string data = Path.Combine(Path.GetTempPath(), "palazzo-start-" + Guid.NewGuid().ToString("N"));
        var host = new Host(TextWriter.Null);
        host.Boot(data);

        Assert.True(SceneManager.GetSceneByName("SplashScreen").isLoaded);

        float progress = 0f;
        bool splashSeenWithMain = false;
        // The 600-frame cap ends the loop even if Start is never reached, so the asserts below
        // fail instead of the test hanging.
        for (int frame = 0; frame < 600 && Host.GameState() != "Start"; ++frame)
        {
            host.Frames(1);
            float now = SplashScreenHandler.warmupShaderProgress;
            Assert.True(now >= progress, $"progress went back from {progress} to {now}");
            progress = now;
            splashSeenWithMain |= SceneManager.GetSceneByName("SplashScreen").isLoaded && SceneManager.GetSceneByName(Scenes.MainScene).isLoaded;
        }
        host.Frames(5);

        Assert.True(splashSeenWithMain, "the splash loads the main scene beside itself");
        // Progress ends at 0.95 (to three decimal places), not at 1.
        Assert.Equal(0.95f, SplashScreenHandler.warmupShaderProgress, 3);
        Assert.True(SplashScreenHandler.done);
        Assert.False(SceneManager.GetSceneByName("SplashScreen").isLoaded);
        Assert.True(SceneManager.GetSceneByName("AdditiveVRStart").isLoaded);
        Assert.True(SceneManager.GetSceneByName("SteamVR").isLoaded);
        Assert.True(SceneManager.GetSceneByName("AdditiveVR").isLoaded);

        Assert.Equal("Start", Host.GameState());
        Transform startScreen = Scenes.FindActive("StartScreen");
        Assert.NotNull(startScreen);
        Assert.NotNull(Scenes.FindActive("PlayButton"));

        // Pointing puts the menu hand within the menu's pick distance of the button.
        Assert.True(host.Run("point PlayButton"));
        host.Frames(1);
        // Side 0 picks the right controller's device index and any other value the left; the
        // controller's local position is moved into world space through the camera root before
        // measuring.
        int menuDevice = Host.MenuHandSide() == 0 ? Host.RightDeviceIndex : Host.LeftDeviceIndex;
        Vector3 hand = Scenes.CameraRoot.TransformPoint(SteamVR_Controller.Input(menuDevice).transform.pos);
        Assert.True(Vector3.Distance(hand, Scenes.FindActive("PlayButton").position) < 0.6f);

        Assert.Contains("MusicStart", Fabric.EventManager.Instance.Posted);
        Assert.False(Application.quitRequested);

        // The folder is only deleted when every assert above has passed.
        Directory.Delete(data, true);
    }
}
