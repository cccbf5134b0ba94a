namespace Weldalio.UI.Controls
{
    public class WeldalioTagPrimaryButton : WeldalioCustomToggleButton
    {
        public WeldalioTagPrimaryButton()
        {
            this.StyleKey = "Weldalio.TagPrimaryButtonStyle";
        }
    }
    
    /// <summary>
    /// Shares WeldalioTextButton's style key, so that style's target type must also accept a
    /// ToggleButton.
    /// </summary>
    public class WeldalioTextToggleButton : WeldalioCustomToggleButton
    {
        public WeldalioTextToggleButton()
        {
            this.StyleKey = "Weldalio.TextButtonStyle";
        }
    }

    /// <summary>
    /// The library's plain toggle button (the function list's folder toggles, which the list tells
    /// from a click on their row by this type); its style is the one the pages name
    /// "WeldalioToggleButton".
    /// </summary>
    public class WeldalioToggleButton : WeldalioCustomToggleButton
    {
        public WeldalioToggleButton()
        {
            this.StyleKey = "WeldalioToggleButton";
        }
    }
}
