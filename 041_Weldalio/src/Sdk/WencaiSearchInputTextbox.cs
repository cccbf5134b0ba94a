using System.Windows;
using System.Windows.Controls;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The question box of the wencai header search (used by <see cref="WencaiInputNewModule"/>):
    /// the text box, the search button at its right and, between them, the delete icon, shown
    /// while a question is typed (<see cref="ShowIcon"/>) and hidden while the box is empty or shows
    /// its placeholder (<see cref="HideIcon"/>).
    /// </summary>
    public class WencaiSearchInputTextbox : UserControl
    {
        public TextBox input_box = new TextBox();
        public Label del_button = new Label { Margin = new Thickness(0, 0, 3, 0), Visibility = Visibility.Collapsed };
        public Button button = new Button { Content = "搜索", MinWidth = 48 };

        public WencaiSearchInputTextbox()
        {
            del_button.Content = new WeldalioIcon("DrawingGroup.Delete");
            var panel = new DockPanel();
            DockPanel.SetDock(button, Dock.Right);
            DockPanel.SetDock(del_button, Dock.Right);
            panel.Children.Add(button);
            panel.Children.Add(del_button);
            panel.Children.Add(input_box);
            input_box.VerticalContentAlignment = VerticalAlignment.Center;
            input_box.SetBorderBrushKey(BrushKeys.L2);
            Content = panel;
        }

        public void ShowIcon()
        {
            del_button.Visibility = Visibility.Visible;
        }

        public void HideIcon()
        {
            del_button.Visibility = Visibility.Collapsed;
        }
    }
}
