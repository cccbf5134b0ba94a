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
}
