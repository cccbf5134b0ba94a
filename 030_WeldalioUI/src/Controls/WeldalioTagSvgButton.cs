/*
 * Two preset buttons: a custom button with the tag SVG style, and an icon button on the SVG base
 * with the icon style.
 */
namespace Weldalio.UI.Controls
{
    public class WeldalioTagSvgButton : WeldalioCustomButton
    {
        public WeldalioTagSvgButton()
        {
            this.StyleKey = "Weldalio.TagSvgButtonStyle";
        }
    }
    
    public class WeldalioIconButton : WeldalioSvgCustomButton
    {
        public WeldalioIconButton()
        {
            this.StyleKey = "Weldalio.IconButtonStyle";
        }
    }
}
