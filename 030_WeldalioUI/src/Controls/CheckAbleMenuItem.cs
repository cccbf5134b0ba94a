using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// Menu entry whose star icon shows the checked state; clicking does not close the menu.
    /// </summary>
    public class CheckAbleMenuItem : MenuItem
    {
        public bool _IsChecked;

        WeldalioIcon selectedStar;

        public CheckAbleMenuItem()
        {
            // Picks up the default Button style from resources so it still updates when themes
            // change.
            base.SetResourceReference(StyleProperty, typeof(MenuItem));
            StaysOpenOnClick = true;
        }
        public bool IsChecked
        {
            get => _IsChecked;
            set
            {
                _IsChecked = value;
                // Before SetHeader runs there is no star, so the value is only stored and applied
                // on the next SetHeader call.
                if (selectedStar is null)
                    return;
                if (value)
                    selectedStar.Visibility = System.Windows.Visibility.Visible;
                else
                    selectedStar.Visibility = System.Windows.Visibility.Hidden;

            }
        }
        /// <summary>
        /// Each call builds a new star whose visibility follows IsChecked, and the old
        /// star stops responding to IsChecked.
        /// </summary>
        public void SetHeader(string header, int width)
        {
            //Dock panel to align text and icon 
            DockPanel dockPanel = new DockPanel() { Width = width ,
                                                    LastChildFill = false,
                                                    Margin = new Thickness(0, 0, -50, 0)
            };
            //the text in header
            TextBlock textBlock = new TextBlock() { Text = header};
            //the icon
            selectedStar = new WeldalioIcon(@"System.UserStar", @"Brush.Blue6", @"Brush.Blue6") ;
            selectedStar.Margin = new Thickness(0, 0, 8, 0);
            selectedStar.Visibility = _IsChecked ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            //add icon and text in dock panel
            dockPanel.Children.Add(selectedStar);
            dockPanel.Children.Add(textBlock);
            //set dock vaule of text and icon
            DockPanel.SetDock(textBlock, Dock.Left);
            // LastChildFill is false, so the star sits at the right edge of the panel width rather
            // than stretching.
            DockPanel.SetDock(selectedStar, Dock.Right);            
            Header = dockPanel;
         }
    }
}
