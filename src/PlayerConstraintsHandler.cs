using UnityEngine;

/// <summary>
/// Fades to black while the head is inside level geometry and back once it leaves. It releases
/// only a hold it started itself, so a scene change's hold is never cut short.
/// </summary>
public sealed class PlayerConstraintsHandler
{
    const float FADE_SECONDS = 0.4f;

    readonly ARTransforms arTransforms;
    readonly FadeHandler fadeHandler;
    readonly FadeOnImpactComponent fadeOnImpactComponent;

    bool isFadedByConstraint;


    public PlayerConstraintsHandler(ARTransforms arTransforms, FadeHandler fadeHandler, FadeOnImpactComponent fadeOnImpactComponent)
    {
        this.arTransforms = arTransforms;
        this.fadeHandler = fadeHandler;
        this.fadeOnImpactComponent = fadeOnImpactComponent;
    }


    public void Tick()
    {
        // The probe follows the head unless it already hangs under the camera.
        var probeTransform = fadeOnImpactComponent.transform;
        if (probeTransform.parent != arTransforms.arCamera)
        {
            probeTransform.position = arTransforms.arCamera.position;
        }

        if (fadeOnImpactComponent.fade)
        {
            // While another hold keeps the screen black, this waits and takes over once it ends.
            if (!isFadedByConstraint && !fadeHandler.IsFaded)
            {
                fadeHandler.FadeOut(FADE_SECONDS);
                isFadedByConstraint = true;
            }
        }
        else if (isFadedByConstraint)
        {
            fadeHandler.FadeIn(FADE_SECONDS);
            isFadedByConstraint = false;
        }
    }
}
