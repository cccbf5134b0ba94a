/*
 * Pairs a caption with a small drop-down icon button in a horizontal StackPanel. The caption
 * either follows a text resource named by text_key or shows the literal text.
 */
using Weldalio.UI.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace Weldalio.Sdk
{
    public class Split_Button : StackPanel
    {
        public TextBlock title ;
        /// <summary>
        /// Public so callers can attach their own Click handler; nothing here handles its clicks.
        /// </summary>
        public TransparentButton DropDownButton;
        // The panel whose background the top tags colour: the button itself.
        public StackPanel stackpenl => this;

        public Split_Button(string text, string text_key = "")
        {
            title = new TextBlock()
            {
                Padding=new Thickness(0,0,2,0)            
            };
            DropDownButton = new TransparentButton()
            {
                MinWidth = 16,
                Padding = new Thickness(0, 0, 0, 0)
            };
            WeldalioIcon drop_icon = new WeldalioIcon("DrawingGroup.Evenodd")
            {
                SizePattern= IconSizePattern.ControlMedium,
                IconStretch= Stretch.None
            };
            DropDownButton.Content = drop_icon;
            Orientation = Orientation.Horizontal;
            this.Children.Add(title);
            this.Children.Add(DropDownButton);
            // A non-empty key wins, and the text argument is then ignored.
            if (!string.IsNullOrEmpty(text_key))
            {
                title.SetResourceReference(TextBlock.TextProperty, text_key);
            }
            else
            {
                 title.Text = text;
            }

            TextBlockExtension.SetFontSizeKey(title, UI.FontKeys.Smaller);
        }

        public void UpdateUiText(string text)
        {

            // Setting Text locally replaces any resource reference made in the constructor, so
            // after this call the caption stops following the resource.
            title.Text = text;
        }
    }
}
