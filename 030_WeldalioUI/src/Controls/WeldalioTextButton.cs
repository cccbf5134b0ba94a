namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Only the style key differs from the base button, and all behaviour is inherited.
    /// </summary>
    public class WeldalioTextButton : WeldalioCustomButton
    {
        public WeldalioTextButton()
        {
            this.StyleKey = "Weldalio.TextButtonStyle";
        }
    }
    
    public class WeldalioLinkButton : WeldalioCustomButton
    {
        public WeldalioLinkButton()
        {
            this.StyleKey = "Weldalio.LinkButtonStyle";
        }
    }
}
