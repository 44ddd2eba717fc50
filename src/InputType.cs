/// <summary>
/// Input roles. The values index the input handler's hand lookup, which fills 0 to 2 only, so Head
/// shares the menu hand's slot.
/// </summary>
public enum InputType {
    SlingshotHand,
    TensionHand,
    MenuHand,
    Head = MenuHand,
}
