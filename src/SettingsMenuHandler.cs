using System;

using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Drives the settings menu: music, sound and haptics toggles stored in the saved profile.
/// </summary>
public sealed class SettingsMenuHandler {
    readonly ARTransforms arTransforms;
    readonly SettingsMenu settingsMenu;
    readonly InputHandler inputHandler;
    readonly AudioMixerGroup musicAudioGroup;
    readonly AudioMixerGroup soundAudioGroup;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly MenuSettings menuSettings;
    readonly WorldContext worldContext;
    readonly Action<SettingsMenuButtonType> onClick;

    readonly ButtonHandler<SettingsMenuButton> buttonHandler;
    readonly float defaultMusicVolume;
    readonly float defaultSoundVolume;

    State state = State.Init;
    Vector3? startPosition;
    float? startRotation;

    public SettingsMenuHandler(ARTransforms arTransforms, SettingsMenu settingsMenu, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, AudioMixerGroup musicAudioGroup, AudioMixerGroup soundAudioGroup, PalazzoGameDataPersistent gameDataPersistent, MenuSettings menuSettings, WorldContext worldContext, Action<SettingsMenuButtonType> onClick) {
        this.arTransforms = arTransforms;
        this.settingsMenu = settingsMenu;
        this.inputHandler = inputHandler;
        this.musicAudioGroup = musicAudioGroup;
        this.soundAudioGroup = soundAudioGroup;
        this.gameDataPersistent = gameDataPersistent;
        this.menuSettings = menuSettings;
        this.worldContext = worldContext;
        this.onClick = onClick;

        // Only read here: the entry point reads the same defaults after this, so the mixer must
        // not change yet.
        musicAudioGroup.audioMixer.GetFloat("MusicVolume", out defaultMusicVolume);
        soundAudioGroup.audioMixer.GetFloat("SoundVolume", out defaultSoundVolume);
        buttonHandler = new ButtonHandler<SettingsMenuButton>(inputHandler, palazzoTriggers, trajectoryHandler, settingsMenu.buttons, OnClickButton, null);
    }

    /// <summary>
    /// A toggle flips its setting, applies it and saves; Cancel hides the menu. Every click is
    /// reported.
    /// </summary>
    void OnClickButton(int buttonIndex) {
        var buttonType = settingsMenu.buttons[buttonIndex].buttonType;
        switch (buttonType) {
            case SettingsMenuButtonType.Music:
                gameDataPersistent.musicEnabled = !gameDataPersistent.musicEnabled;
                break;

            case SettingsMenuButtonType.Sound:
                gameDataPersistent.soundEnabled = !gameDataPersistent.soundEnabled;
                break;

            case SettingsMenuButtonType.Haptics:
                gameDataPersistent.hapticsEnabled = !gameDataPersistent.hapticsEnabled;
                break;

            default:
                // Cancel changes nothing, so there is nothing to save or apply.
                settingsMenu.gameObject.SetActive(false);
                state = State.Init;
                onClick(buttonType);
                return;
        }

        PalazzoLoadSave.TrySave(gameDataPersistent);
        ApplySettings();
        onClick(buttonType);
    }

    /// <summary>
    /// Sets the mixers as the entry point does on unpause, and shows each toggle's checkmark.
    /// </summary>
    void ApplySettings() {
        soundAudioGroup.audioMixer.SetFloat("SoundVolume", gameDataPersistent.soundEnabled ? defaultSoundVolume : -80f);
        musicAudioGroup.audioMixer.SetFloat("MusicVolume", gameDataPersistent.musicEnabled ? defaultMusicVolume : -80f);
        foreach (var button in settingsMenu.buttons) {
            if (button.optionalCheckmark != null) {
                button.optionalCheckmark.SetActive(
                    button.buttonType == SettingsMenuButtonType.Music ? gameDataPersistent.musicEnabled :
                    button.buttonType == SettingsMenuButtonType.Sound ? gameDataPersistent.soundEnabled :
                    gameDataPersistent.hapticsEnabled);
            }
        }
    }

    /// <summary>
    /// As level select: a fixed spot facing the start point in the start scene, otherwise in front
    /// of the head.
    /// </summary>
    void PositionGui() {
        PalazzoAux.PositionMenuGui(settingsMenu.transform, arTransforms, inputHandler, menuSettings, worldContext, ref startPosition, ref startRotation);
        buttonHandler.ResetButtons();
    }

    public void Tick() {
        switch (state) {
            case State.Init:
                settingsMenu.gameObject.SetActive(true);
                ApplySettings();
                PositionGui();
                state = State.WaitForInput;
                break;

            case State.WaitForInput:
                buttonHandler.TickButtons();
                break;
        }

        if (inputHandler.MenuPressDown() && PalazzoAux.CalcLevelGuiTransformHasChanged(arTransforms, inputHandler, settingsMenu.transform)) {
            PositionGui();
        }
    }

    enum State {
        Init,
        WaitForInput
    }
}
