/// <summary>
/// Moves the bird waiting at the front of the platform into the slingshot.
/// </summary>
public sealed class SlingshotLoader
{
    readonly LevelContext levelContext;
    readonly PalazzoTriggers palazzoTriggers;
    readonly PalazzoComponentSlingshot slingshot;
    readonly InputHandler inputHandler;


    public SlingshotLoader(LevelContext levelContext, PalazzoTriggers palazzoTriggers, PalazzoComponentSlingshot slingshot, InputHandler inputHandler)
    {
        this.levelContext = levelContext;
        this.palazzoTriggers = palazzoTriggers;
        this.slingshot = slingshot;
        this.inputHandler = inputHandler;
    }


    public void Tick()
    {
    }


    /// <summary>
    /// Aborts any load in progress and forgets the current bird.
    /// </summary>
    public void Reset()
    {
    }
}
