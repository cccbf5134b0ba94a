/*
 * Thin subclasses whose constructors each pass one style resource key to the inherited StyleKey
 * setter, which hands it to ContentControlExtension.
 */
using Weldalio.UI.Attach;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// These types differ only in style key. The icon comes from the GeometryKey inherited from
    /// WeldalioSvgCustomButton.
    /// </summary>
    public class WeldalioSvgRotationPrimaryButton : WeldalioSvgCustomButton
    {
        /// <summary>
        /// Markup property setters run after the constructor, so a non-empty StyleKey set in markup
        /// replaces this default. An empty one is skipped.
        /// </summary>
        public WeldalioSvgRotationPrimaryButton()
        {
            this.StyleKey = "Weldalio.SvgRotationPrimaryButtonStyle";
        }
    }
    
    public class WeldalioSvgRotationSecondaryButton : WeldalioSvgCustomButton
    {
        public WeldalioSvgRotationSecondaryButton()
        {
            this.StyleKey = "Weldalio.SvgRotationSecondaryButtonStyle";
        }
    }
    
    public class WeldalioSvgPrimaryButton : WeldalioSvgCustomButton
    {
        public WeldalioSvgPrimaryButton()
        {
            this.StyleKey = "Weldalio.SvgPrimaryButtonStyle";
        }
    }
    
    public class WeldalioSvgSecondaryButton : WeldalioSvgCustomButton
    {
        public WeldalioSvgSecondaryButton()
        {
            this.StyleKey = "Weldalio.SvgSecondaryButtonStyle";
        }
    }
    
    public class WeldalioSvgSecondaryBorderButton : WeldalioSvgCustomButton
    {
        public WeldalioSvgSecondaryBorderButton()
        {
            this.StyleKey = "Weldalio.SvgSecondaryBorderButtonStyle";
        }
    }
    
    /// <summary>
    /// The text variant also derives from the SVG base, so GeometryKey and IconStretch stay
    /// available on it.
    /// </summary>
    public class WeldalioSvgTextButton : WeldalioSvgCustomButton
    {
        public WeldalioSvgTextButton()
        {
            this.StyleKey = "Weldalio.SvgTextButtonStyle";
        }
    }
}
