using System;
using System.IO;

using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using static Game;

/// <summary>
/// Issue 7, the end of a level: win and scoreboard, lose screen, the end-screen buttons, the outro.
/// </summary>
public sealed class EndTests
{
    static string data;

    static LevelContext Level => Ep<LevelContext>("levelContext");
    static PalazzoGameDataPersistent Saved => Ep<PalazzoGameDataPersistent>("gameDataPersistent");

    // Boots, owns the app, and starts the level the way level select's callback does.
    static Host Enter(int levelIndex)
    {
        data = Path.Combine(Path.GetTempPath(), "palazzo-end-" + Guid.NewGuid().ToString("N"));
        Host host = Boot(data, true);
        var settings = Ep<ScoreboardSettings>("scoreboardSettings");
        settings.countDuration = 0.2f;
        settings.pauseBetweenItems = settings.startDelay = 0.1f;
        Select(host, levelIndex);
        return host;
    }

    static void Select(Host host, int levelIndex)
    {
        SelectLevel(levelIndex);
        Until(host, "Play");
    }

    // One bird launched (as the slingshot does), and every pig dropped below the level, where the
    // damage handler kills it.
    static void KillPigs()
    {
        Level.birds[0].flightState = BirdFlightState.InFlight;
        Level.birdCountLaunched = 1;
        foreach (var pig in Level.pigs) pig.transform.localPosition = new Vector3(0f, -20f, 0f);
    }

    // Every bird spent, as the damage handler leaves it.
    static void SpendBirds()
    {
        foreach (var bird in Level.birds) { bird.flightState = BirdFlightState.Dead; bird.gameObject.SetActive(false); }
    }

    static void Trigger(Host host)
    {
        host.Run("press trigger");
        host.Frames(2);
        host.Run("release trigger");
    }

    static void Click(Host host, string button)
    {
        host.Frames(1);
        Assert.True(host.Run("point " + button));
        host.Frames(2);
        Trigger(host);
        host.Frames(1);
    }

    static bool Lit(PalazzoComponentStar star) => star.meshRenderer.sharedMaterial == Ep<Scoreboard>("scoreboard").litStar;

    [Fact]
    public void WinCountsUpSavesStarsAndUnlocksTheNextWorld()
    {
        var host = Enter(2); // Cliff-1, the last level of Cliff
        Saved.levelGuid.Add("b7c1a3e0-cliff-0001");
        Saved.levelStarCount.Add(3);
        Level.level.levelSettings.scoreStar2 = 60000;
        Level.level.levelSettings.scoreStar3 = 80000;
        var levels = Ep<PalazzoComponentLevel[]>("levelPrefabs");
        levels[2].levelSettings.story = levels[1].levelSettings.story; // a story due once the level is won
        KillPigs();
        Until(host, "Scoreboard", 300);
        host.Frames(1);
        var board = Ep<Scoreboard>("scoreboard");
        Assert.True(board.gameObject.activeSelf);
        Assert.Equal("1. Gusty Ledge", board.levelName.text);
        host.Frames(80);
        // One pig at 5000 x 10 and two unlaunched birds at 10000 each: 70000 lights two stars.
        Assert.Equal(("50000", "20000", "70000"), (board.pigScore.scoreText.text, board.unusedBirdScore.scoreText.text, board.totalScoreText.text));
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(board.stars, Lit));
        var posted = string.Join(",", Fabric.EventManager.Instance.Posted);
        Assert.Matches("Win,tutorialshow,OnScaleScoreObject,scoreboardstart,.*scoreboardpause,.*scoreboardstop", posted);
        // The story due after the level follows the count, then the board takes input.
        Assert.Equal("ShowStory", Host.GameState());
        Click(host, "StoryNextButton");
        Click(host, "StoryNextButton");
        Assert.Equal("Scoreboard", Host.GameState());
        host.Frames(1);
        Assert.All(board.buttons, b => Assert.True(b.isEnabled));

        Assert.True(PalazzoLoadSave.TryLoad(out var file));
        Assert.Equal(3, file.levelStarCount[file.levelGuid.IndexOf("b7c1a3e0-cliff-0001")]);
        Assert.True(file.worldUnlocked[(int)WorldType.Snow]);
        Directory.Delete(data, true);
    }

    [Fact]
    public void LoseShowsTheLevelAfterTheWaitWithNextLevelDisabled()
    {
        var host = Enter(2);
        SpendBirds();
        host.Frames(100);
        Assert.Equal("Play", Host.GameState()); // the minimum wait of 2 s
        Until(host, "Lose", 300);
        host.Frames(1);

        var lose = Ep<LoseScreen>("loseScreen");
        Assert.True(lose.gameObject.activeSelf);
        Assert.Equal("1. Gusty Ledge", lose.levelName.text);
        Assert.Equal("A fan blows at the pigs, and a balloon lifts a plank.", lose.levelDescription.text);
        Assert.Equal(new[] { true, true, false }, Array.ConvertAll(lose.buttons, b => b.isEnabled));
        Directory.Delete(data, true);
    }

    [Fact]
    public void EndScreenButtonsDespawnThenRetryNextLevelOrLevelSelect()
    {
        var host = Enter(0); // Beach-1
        typeof(PalazzoEntryPoint).GetField("noBirdsEndGameAlwaysWaitSeconds", Any).SetValue(EntryPoint, 0f);
        var first = Level.level;
        SpendBirds();
        Until(host, "Lose", 120);
        Click(host, "LoseRetryButton");
        Assert.Equal("DespawnLevel", Host.GameState());
        Until(host, "Play", 300);
        Assert.True(first == null); // destroyed
        Assert.Equal(0, Level.levelIndex);

        KillPigs();
        Until(host, "Scoreboard", 120);
        host.Frames(70);
        Click(host, "ScoreboardNextLevelButton");
        Assert.Equal("DespawnLevel", Host.GameState());
        Until(host, "ShowStory", 300); // Beach-2 starts with its story
        Assert.Equal(1, Level.levelIndex);
        Click(host, "StoryNextButton");
        Click(host, "StoryNextButton");
        Until(host, "Play", 300);

        SpendBirds();
        Until(host, "Lose", 120);
        Click(host, "LoseLevelSelectButton");
        Until(host, "SelectLevel", 300);
        Assert.False(Level.isInitialized);

        Select(host, 1);
        KillPigs();
        Until(host, "Scoreboard", 120);
        host.Frames(70);
        Click(host, "ScoreboardNextLevelButton");
        Until(host, "SelectWorld", 300); // Beach-2 ends the world
        Assert.False(Level.isInitialized);
        Directory.Delete(data, true);
    }

    // Wins the level and runs until the outro has started, after the level's despawn.
    static void WinIntoOutro(Host host)
    {
        var posted = Fabric.EventManager.Instance.Posted;
        posted.Clear();
        KillPigs();
        Until(host, "Outro", 120);
        for (int i = 0; i < 300 && !posted.Contains("Outrostart"); ++i) host.Frames(1);
        Assert.False(Level.isInitialized);
    }

    [Fact]
    public void LastLevelPlaysTheOutroThenSkipsItThenReturnsToTheStart()
    {
        var host = Enter(4); // Peak-1, the last level
        var posted = Fabric.EventManager.Instance.Posted;
        WinIntoOutro(host);
        Trigger(host);
        Assert.Equal("Outro", Host.GameState()); // not skippable before it was seen once
        Time.timeScale = 4f; // quicker; the outro runs on scaled time
        Until(host, "Scoreboard", 200);
        Time.timeScale = 1f;
        Assert.Contains("outro/crash", posted);
        Assert.True(Saved.hasSeenOutro);
        host.Frames(70);
        // The board counts the snapshot: the level's own scores were cleared at the despawn.
        var board = Ep<Scoreboard>("scoreboard");
        Assert.Equal(("100000", "30000"), (board.pigScore.scoreText.text, board.unusedBirdScore.scoreText.text));
        Click(host, "ScoreboardLevelSelectButton");
        Until(host, "SelectLevel", 300);

        Select(host, 4);
        WinIntoOutro(host);
        Trigger(host);
        Assert.Equal("Scoreboard", Host.GameState());
        Assert.Contains("OutroStop", posted);
        Assert.DoesNotContain("outro/crash", posted);
        host.Frames(70);
        Click(host, "ScoreboardNextLevelButton");
        Until(host, "Start", 300);
        Assert.True(SceneManager.GetSceneByName("AdditiveVRStart").isLoaded);
        Assert.False(SceneManager.GetSceneByName("AdditiveVRPeak").isLoaded);
        host.Frames(1);
        Assert.NotNull(Scenes.FindActive("StartScreen"));
        Directory.Delete(data, true);
    }

    [Fact]
    public void TeleportingInPeakAfterTheOutroRestartsThePartyOnce()
    {
        var host = Enter(4);
        var outro = Ep<OutroComponent>("outro");
        Func<int> parties = () => System.Linq.Enumerable.Count(outro.balloonAnimator.TriggersSet, t => t == "BeforeOutro");
        Saved.hasSeenOutro = true; // seen in an earlier run, so the trigger skips it
        WinIntoOutro(host);
        Trigger(host);
        Assert.True(outro.done);
        int before = parties();
        host.Frames(70);
        Click(host, "ScoreboardRetryButton"); // respawns at the start point, behind a fade
        Until(host, "Play", 300);
        Assert.Equal(before + 1, parties());
        Assert.False(outro.done || outro.balloonAnimator.GetBool("CrashComplete"));

        TeleportationComponent other = Level.teleportationPoints.Find(t => t.state != TeleportationPointState.Current);
        other.name = "OtherPoint";
        host.Run("point OtherPoint");
        host.Frames(2);
        host.Run("press trigger");
        host.Frames(40);
        Assert.Equal(TeleportationPointState.Current, other.state);
        Assert.Equal(before + 1, parties());
        Directory.Delete(data, true);
    }
}
