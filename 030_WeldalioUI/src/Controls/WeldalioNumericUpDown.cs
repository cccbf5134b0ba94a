namespace Weldalio.UI.Controls
{
    /// <summary>
    /// The number box with up/down steps under the name 108's grid header filter view gives it
    /// (Value, Unit and the steps are <see cref="WeldalioNumericUpDownTextBox"/>'s).
    /// </summary>
    public class WeldalioNumericUpDown : WeldalioNumericUpDownTextBox
    {
    }
}
