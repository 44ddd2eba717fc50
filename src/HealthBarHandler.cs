/*
 * Turns every damage component's health bar to face along the head's direction from the level
 * origin, once per tick.
 */
using UnityEngine;

public sealed class HealthBarHandler
{
    readonly ARTransforms arTransforms;
    readonly LevelContext levelContext;
    readonly InputHandler inputHandler;


    public HealthBarHandler(ARTransforms arTransforms,
                            LevelContext levelContext,
                            InputHandler inputHandler)
    {
        this.arTransforms = arTransforms;
        this.levelContext = levelContext;
        this.inputHandler = inputHandler;
    }


    public void Tick()
    {
        // The head position is normalized, so every bar gets the same rotation. Each bar's forward
        // points back from the head's direction toward the origin, not toward the bar's own
        // offset.
        var hmdLocalPosition = arTransforms.ARWorldToLevelWorld(inputHandler.GetHeadPalazzoWorldPosition()).normalized;
        var damages = levelContext.damages;
        for (int i = 0; i < damages.Count; i++) {
            var damage = damages[i];
            if (damage.optionalHealthBar != null) {
                damage.optionalHealthBar.renderer.transform.rotation = Quaternion.LookRotation(-hmdLocalPosition);
            }
        }
    }
}
