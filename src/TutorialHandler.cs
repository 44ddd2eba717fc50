/*
 * Shows one localized hint at a time on the tutorial panel, for levels whose guid is in the
 * settings' list. Reset decides per level whether the tutorial applies and clears the hint state,
 * so it must run before Show, which only acts when hasTutorial is set. Tick picks the hint to show
 * and turns the tutorial off once a bird is launched. OnTeleportHovering and OnTeleport feed it
 * the teleport state and move the panel along with the player.
 */
using UnityEngine;

/// <summary>
/// Shows the tutorial hints on the levels that have them.
/// </summary>
public sealed class TutorialHandler
{
    readonly TutorialComponent tutorialComponent;
    readonly Transform tutorialPlacement;
    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly PalazzoComponentSlingshot slingshot;
    readonly TutorialSettings tutorialSettings;

    bool hasTutorial;
    bool isTeleportHovering;
    /// <summary>
    /// The id last written to the panel; null after Reset, so the next Tick always writes the text.
    /// </summary>
    string hintId;


    public TutorialHandler(TutorialComponent tutorialComponent, Transform tutorialPlacement, InputHandler inputHandler, LevelContext levelContext, PalazzoTriggers palazzoTriggers, PalazzoComponentSlingshot slingshot, SlingshotSettings slingshotSettings, TutorialSettings tutorialSettings)
    {
        this.tutorialComponent = tutorialComponent;
        this.tutorialPlacement = tutorialPlacement;
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.slingshot = slingshot;
        this.tutorialSettings = tutorialSettings;
    }


    public void Reset()
    {
        // Tick clears this after the first launch, so Show does nothing on that level until the
        // next Reset.
        hasTutorial = tutorialSettings.levelGuids.Contains(levelContext.level.levelSettings.guid);
        isTeleportHovering = false;
        hintId = null;
    }


    public void Show()
    {
        if (hasTutorial && !tutorialComponent.gameObject.activeSelf)
        {
            tutorialComponent.transform.SetPositionAndRotation(tutorialPlacement.position, tutorialPlacement.rotation);
            tutorialComponent.gameObject.SetActive(true);
            palazzoTriggers.OnTutorialSpawn(tutorialComponent);
        }
    }


    public void Hide()
    {
        if (tutorialComponent.gameObject.activeSelf)
        {
            tutorialComponent.gameObject.SetActive(false);
            palazzoTriggers.OnTutorialDespawn(tutorialComponent);
        }
    }


    public void Tick()
    {
        // The tutorial is done with the first launch.
        if (levelContext.birdCountLaunched > 0)
        {
            hasTutorial = false;
            Hide();
            return;
        }

        // Teleport hover wins over aiming, and aiming over grabbing: hovering a point while aiming
        // gives the teleport hint.
        var id = isTeleportHovering ? tutorialSettings.teleportHintId : slingshot.isAiming ? tutorialSettings.pullHintId : tutorialSettings.grabHintId;
        if (id != hintId)
        {
            hintId = id;
            // Only runs when the id changes, so the string is not looked up every frame.
            tutorialComponent.hintText.text = EvbeDex.Singleton<EvbeDex.Locale>.Instance.GetString(id);
        }
    }


    public void OnTeleport()
    {
        isTeleportHovering = false;
        // Puts the panel back at tutorialPlacement whether or not it is shown.
        tutorialComponent.transform.SetPositionAndRotation(tutorialPlacement.position, tutorialPlacement.rotation);
    }


    public void OnTeleportHovering(bool hovering)
    {
        isTeleportHovering = hovering;
    }
}
