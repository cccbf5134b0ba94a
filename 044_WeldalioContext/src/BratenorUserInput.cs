namespace Weldalio.Context
{
    /// <summary>
    /// User gesture for a telemetry event; none is 7, not the zero value.
    /// </summary>
    public enum BratenorUserInput
    {
        click = 0,
        d_click = 1,
        c_roll = 2,
        roll = 3,
        roll_right = 4,
        extra = 5,
        hover = 6,
        none = 7,
        up_roll = 8,
        down_roll = 9,
        // The strategy bar's name for a click (as the Sdk's and the measurability enums name it).
        Click = click,
        // The stock pick's names for no input on a button (as the Sdk's Invalid).
        Invalid = none,
        NoTriggered = none,
        // The wencai result view's names: the left-button click, and no input on the wheel and right button.
        eUserInputMouseLeft = click,
        eUserInputpcAppNormal = none,
        // The smart stock pick's input box's names for the same two.
        LeftButtonDown = click,
        None = none,
    }
}
