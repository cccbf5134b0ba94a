using System.Windows;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Only the style key differs from the base button, and all behaviour is inherited.
    /// </summary>
    public class WeldalioTextButton : WeldalioCustomButton
    {
        /// <summary>
        /// Whether the button's template shows its split part (108's grid header filter view sets it
        /// false on its Reset/OK/Cancel buttons); kept for the template to bind.
        /// </summary>
        public static readonly DependencyProperty ShowSplitProperty = DependencyProperty.Register("ShowSplit", typeof(bool), typeof(WeldalioTextButton), new PropertyMetadata(true));

        public bool ShowSplit
        {
            get => (bool)GetValue(ShowSplitProperty);
            set => SetValue(ShowSplitProperty, value);
        }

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
