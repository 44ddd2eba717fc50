/// <summary>
/// Grabs, aims and launches the bird in the slingshot.
/// </summary>
public sealed class SlingshotAimHandler
{
    readonly ARTransforms arTransforms;
    readonly PhysicsSettings physicsSettings;
    readonly SlingshotSettings slingshotSettings;
    readonly PalazzoComponentSlingshot slingshot;
    readonly InputHandler inputHandler;
    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly TrajectoryHandler trajectoryHandler;
    readonly TensionHand tensionHand;


    public SlingshotAimHandler(ARTransforms arTransforms, PhysicsSettings physicsSettings, SlingshotSettings slingshotSettings, PalazzoComponentSlingshot slingshot, InputHandler inputHandler, LevelContext levelContext, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, TensionHand tensionHand)
    {
        this.arTransforms = arTransforms;
        this.physicsSettings = physicsSettings;
        this.slingshotSettings = slingshotSettings;
        this.slingshot = slingshot;
        this.inputHandler = inputHandler;
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.trajectoryHandler = trajectoryHandler;
        this.tensionHand = tensionHand;
    }


    public void Tick()
    {
    }


    /// <summary>
    /// Final pose of the slingshot and the bird, after animation.
    /// </summary>
    public void LateTick()
    {
    }


    /// <summary>
    /// Cancels any aim. The bird stays in the slingshot.
    /// </summary>
    public void Reset()
    {
    }
}
