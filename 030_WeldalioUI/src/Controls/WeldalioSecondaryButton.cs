/*
 * A custom button with the secondary style that shows the dialog Cancel text.
 */
namespace Weldalio.UI.Controls
{
    public class WeldalioSecondaryButton : WeldalioCustomButton
    {
        public WeldalioSecondaryButton()
        {
            this.StyleKey = "Weldalio.SecondaryButtonStyle";
            this.ContentKey = "Common.DialogCancel";
        }
    }
}
