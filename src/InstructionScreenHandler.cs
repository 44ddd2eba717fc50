/*
 * Shows an instruction panel placed relative to the level, ticks its buttons and hides it on any
 * click. Clicking hides the panel and then calls the onClick callback. Show positions the panel
 * before making it visible. Tick can move the panel again when the menu button is pressed.
 */
using System;

public sealed class InstructionScreenHandler {
  private readonly ARTransforms arTransforms;
  private readonly InputHandler inputHandler;
  private readonly InstructionScreen instructionScreen;
  private readonly ButtonHandler<ScoreboardButton> buttonHandler;
  private readonly MenuSettings menuSettings;

  public InstructionScreenHandler(ARTransforms arTransforms, InputHandler inputHandler, PalazzoTriggers palazzoTriggers, TrajectoryHandler trajectoryHandler, InstructionScreen instructionScreen, MenuSettings menuSettings, Action onClick) {
    this.arTransforms = arTransforms;
    this.inputHandler = inputHandler;
    this.instructionScreen = instructionScreen;
    this.menuSettings = menuSettings;

    // The clicked index is ignored, so every button does the same thing: it deactivates the screen
    // and then calls onClick.
    buttonHandler = new ButtonHandler<ScoreboardButton>(inputHandler, palazzoTriggers, trajectoryHandler, instructionScreen.buttons, index => {
      instructionScreen.gameObject.SetActive(false);
      onClick();
    }, null);
  }

  private void PositionGui() {
    instructionScreen.transform.localPosition = PalazzoAux.CalcLevelGuiPosition(arTransforms, inputHandler, menuSettings);
    instructionScreen.transform.localRotation = PalazzoAux.CalcLevelGuiRotation(arTransforms, inputHandler);

    // The buttons are reset each time the panel is placed, whether from Show or after a menu-press
    // reposition.
    buttonHandler.ResetButtons();
  }

  public void Show() {
    PositionGui();
    instructionScreen.gameObject.SetActive(true);
  }

  public void Hide() {
    instructionScreen.gameObject.SetActive(false);
  }

  public void Tick() {
    buttonHandler.TickButtons();

    // The panel is only moved on a menu press, and only when the computed placement differs from
    // its current transform.
    if (inputHandler.MenuPressDown() && PalazzoAux.CalcLevelGuiTransformHasChanged(arTransforms, inputHandler, instructionScreen.transform)) {
      PositionGui();
    }
  }
}
