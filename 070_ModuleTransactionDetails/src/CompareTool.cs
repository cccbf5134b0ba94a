/*
 * Builds a WPF user control laid out as a dock panel with a top strip and a bottom strip; the
 * button in the bottom strip runs Cal5Days when clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace Module.TransactionDetails
{
    public class CompareTool : UserControl
    {
        DatePicker picker = new DatePicker();
        Button btn_cal = new Button() { Content = "计算5日" };
        public CompareTool()
        {
            DockPanel panel = new DockPanel();
            Content = panel;

            DockPanel p1 = new DockPanel() { Margin = new Thickness(6, 4, 6, 4) };
            DockPanel p2 = new DockPanel() { Margin = new Thickness(6, 0, 0, 4) };

            DockPanel.SetDock(p1, Dock.Top);
            DockPanel.SetDock(p2, Dock.Bottom);

            // Since p2 is added last and LastChildFill defaults to true, p2 fills all space left
            // below p1.
            panel.Children.Add(p1);
            panel.Children.Add(p2);

            p2.Children.Add(btn_cal);

            // The handler ignores sender and event arguments and only forwards to Cal5Days.
            btn_cal.Click += delegate { Cal5Days(); };

        }

        public void Cal5Days()
        {

        }
    }
}
