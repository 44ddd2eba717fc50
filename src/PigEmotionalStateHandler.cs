/// <summary>
/// Makes the pigs react to what happens in the level.
/// </summary>
public sealed class PigEmotionalStateHandler
{
    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly InputHandler inputHandler;
    readonly PalazzoComponentSlingshot slingshot;
    readonly TrajectoryHandler trajectoryHandler;


    public PigEmotionalStateHandler(LevelContext levelContext, PalazzoTriggers palazzoTriggers, InputHandler inputHandler, PalazzoComponentSlingshot slingshot, TrajectoryHandler trajectoryHandler)
    {
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.inputHandler = inputHandler;
        this.slingshot = slingshot;
        this.trajectoryHandler = trajectoryHandler;
    }


    public void Tick()
    {
    }


    public void Reset()
    {
    }
}
