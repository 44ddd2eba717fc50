using System;

using UnityEngine.Audio;

/// <summary>
/// Drives the settings menu: music, sound and haptics toggles stored in the saved profile.
/// </summary>
public sealed class SettingsMenuHandler {
    readonly ARTransforms arTransforms;
    readonly SettingsMenu settingsMenu;
    readonly InputHandler inputHandler;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;
    readonly AudioMixerGroup musicAudioGroup;
    readonly AudioMixerGroup soundAudioGroup;
    readonly PalazzoGameDataPersistent gameDataPersistent;
    readonly MenuSettings menuSettings;
    readonly WorldContext worldContext;
    readonly Action<SettingsMenuButtonType> onClick;

    public SettingsMenuHandler(ARTransforms arTransforms, SettingsMenu settingsMenu, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, AudioMixerGroup musicAudioGroup, AudioMixerGroup soundAudioGroup, PalazzoGameDataPersistent gameDataPersistent, MenuSettings menuSettings, WorldContext worldContext, Action<SettingsMenuButtonType> onClick) {
        this.arTransforms = arTransforms;
        this.settingsMenu = settingsMenu;
        this.inputHandler = inputHandler;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
        this.musicAudioGroup = musicAudioGroup;
        this.soundAudioGroup = soundAudioGroup;
        this.gameDataPersistent = gameDataPersistent;
        this.menuSettings = menuSettings;
        this.worldContext = worldContext;
        this.onClick = onClick;
    }

    public void Tick() {
    }
}
