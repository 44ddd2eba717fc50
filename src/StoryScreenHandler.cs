using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Pages through a level's story before or after the level and reports when it ends.
/// </summary>
public sealed class StoryScreenHandler {
    const float DISTANCE_FROM_FACE = 2.0f;

    readonly LevelContext levelContext;
    readonly InputHandler inputHandler;
    readonly StoryScreen storyScreen;
    readonly Sprite[] characterPortraitsLookup;
    readonly PalazzoComponentLevel[] levelPrefabs;
    readonly Action onEndPreLevelStory;
    readonly Action onEndPostLevelStory;

    readonly ButtonHandler<ScoreboardButton> buttonHandler;
    /// <summary>
    /// Levels whose story was shown in this run.
    /// </summary>
    readonly HashSet<int> shownStories = new HashSet<int>();

    StoryPage[] pages;
    int pageIndex;

    public StoryScreenHandler(LevelContext levelContext, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, StoryScreen storyScreen, Sprite[] characterPortraitsLookup, PalazzoComponentLevel[] levelPrefabs, Action onEndPreLevelStory, Action onEndPostLevelStory) {
        this.levelContext = levelContext;
        this.inputHandler = inputHandler;
        this.storyScreen = storyScreen;
        this.characterPortraitsLookup = characterPortraitsLookup;
        this.levelPrefabs = levelPrefabs;
        this.onEndPreLevelStory = onEndPreLevelStory;
        this.onEndPostLevelStory = onEndPostLevelStory;
        buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, storyScreen.buttons, (i) => NextPage(), null);
    }

    /// <summary>
    /// Whether level levelIndex has story pages not yet shown in this run.
    /// </summary>
    public bool LevelHasStory(int levelIndex) {
        return levelPrefabs[levelIndex].levelSettings.story.Length > 0 && !shownStories.Contains(levelIndex);
    }

    /// <summary>
    /// Shows the first page of the current level's story in front of the head, facing it, and
    /// marks the story shown.
    /// </summary>
    public void StartStory() {
        shownStories.Add(levelContext.levelIndex);
        pages = levelPrefabs[levelContext.levelIndex].levelSettings.story;
        pageIndex = 0;

        var forward = PalazzoAux.x0z(inputHandler.GetHeadPalazzoWorldRotation() * Vector3.forward).normalized;
        storyScreen.transform.localPosition = inputHandler.GetHeadPalazzoWorldPosition() + DISTANCE_FROM_FACE * forward;
        storyScreen.transform.localRotation = Quaternion.LookRotation(-forward);
        buttonHandler.ResetButtons();
        storyScreen.gameObject.SetActive(true);
        ShowPage();
    }

    void ShowPage() {
        var page = pages[pageIndex];
        storyScreen.portrait.sprite = characterPortraitsLookup[page.portraitIndex];
        storyScreen.storyText.text = PalazzoAux.GetLocalizedString(page.textId);
    }

    /// <summary>
    /// After the last page the story ends: after the level when the running level is finished,
    /// otherwise before it.
    /// </summary>
    void NextPage() {
        if (++pageIndex < pages.Length) {
            ShowPage();
        }
        else {
            storyScreen.gameObject.SetActive(false);
            if (levelContext.level != null && levelContext.level.levelSettings.finished) {
                onEndPostLevelStory();
            }
            else {
                onEndPreLevelStory();
            }
        }
    }

    public void Tick() {
        buttonHandler.TickButtons();
    }
}
