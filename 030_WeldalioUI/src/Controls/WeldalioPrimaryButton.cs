/*
 * A primary-styled button that shows the dialog OK text. IsDefault makes Enter press it.
 */
namespace Weldalio.UI.Controls
{
    public class WeldalioPrimaryButton : WeldalioCustomButton
    {
        public WeldalioPrimaryButton()
        {
            this.StyleKey = "Weldalio.PrimaryButtonStyle";
            this.ContentKey = "Common.DialogOK";
            this.IsDefault = true;
        }
    }
}
