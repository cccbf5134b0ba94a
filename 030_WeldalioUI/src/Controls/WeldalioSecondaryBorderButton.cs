/*
 * A custom button with the secondary border style that defaults to the Small widget size.
 */
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    public class WeldalioSecondaryBorderButton : WeldalioCustomButton
    {
        public WeldalioSecondaryBorderButton()
        {
            this.StyleKey = "Weldalio.SecondaryBorderButtonStyle";
            this.Size = WidgetSize.Small;
        }
    }
}
