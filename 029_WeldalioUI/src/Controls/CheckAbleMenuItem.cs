/*
 * A menu item that stays open when clicked and can show a star icon at the right end of its header
 * when checked. The check state is kept in its own field, which hides the base MenuItem's
 * IsChecked. The IsChecked setter shows or hides the star. SetHeader builds the header panel and
 * creates the star from the current state, so setting IsChecked before SetHeader stores the value
 * and SetHeader then applies it.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;

namespace Weldalio.UI.Controls
{
    public class CheckAbleMenuItem : MenuItem
    {

        public bool _IsChecked = false;
        WeldalioIcon? selectedStar;
        public CheckAbleMenuItem()
        {

            StaysOpenOnClick = true;
            // Implicit styles are looked up by the element's own type, so this points the item at
            // the MenuItem style instead.
            SetResourceReference(StyleProperty, typeof(MenuItem));

        }
        public new bool IsChecked
        {
            get => _IsChecked;
            set
            {
                _IsChecked = value;
                if (selectedStar == null) return;
                if (value)
                    selectedStar.Visibility = Visibility.Visible;
                else
                    selectedStar.Visibility = Visibility.Hidden;

            }
        }

        public void SetHeader(string header,int width)
        {
            DockPanel panel = new DockPanel() { Width = width, LastChildFill = false,Margin = new System.Windows.Thickness(0, 0, -50, 0) };
            TextBlock txt = new TextBlock() { Text = header };
            selectedStar = new WeldalioIcon("System.UserStar", BrushKeys.Blue6, BrushKeys.Blue6);
            selectedStar.Margin = new System.Windows.Thickness(0, 0, 8, 0);
            selectedStar.Visibility = _IsChecked ? Visibility.Visible : Visibility.Hidden;
            panel.Children.Add(selectedStar);
            panel.Children.Add(txt);
            // The star was added first but is docked Right, and with LastChildFill false the text
            // keeps its natural width on the left.
            DockPanel.SetDock(txt, Dock.Left);
            DockPanel.SetDock(selectedStar, Dock.Right);
            Header = panel;

        }
    }
}
