using System;

using UnityEngine;

/// <summary>
/// Pages through a level's story before or after the level and reports when it ends.
/// </summary>
public sealed class StoryScreenHandler {
    readonly LevelContext levelContext;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;
    readonly StoryScreen storyScreen;
    readonly Sprite[] characterPortraitsLookup;
    readonly PalazzoComponentLevel[] levelPrefabs;
    readonly Action onEndPreLevelStory;
    readonly Action onEndPostLevelStory;

    public StoryScreenHandler(LevelContext levelContext, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, StoryScreen storyScreen, Sprite[] characterPortraitsLookup, PalazzoComponentLevel[] levelPrefabs, Action onEndPreLevelStory, Action onEndPostLevelStory) {
        this.levelContext = levelContext;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
        this.storyScreen = storyScreen;
        this.characterPortraitsLookup = characterPortraitsLookup;
        this.levelPrefabs = levelPrefabs;
        this.onEndPreLevelStory = onEndPreLevelStory;
        this.onEndPostLevelStory = onEndPostLevelStory;
    }

    /// <summary>
    /// Whether level levelIndex has story pages not yet shown in this run.
    /// </summary>
    public bool LevelHasStory(int levelIndex) {
        return false;
    }

    public void StartStory() {
    }

    public void Tick() {
    }
}
