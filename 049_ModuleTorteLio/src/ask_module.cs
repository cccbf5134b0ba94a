/*
 * Provides a question input box above a bar with an execute button and a reset button. The buttons
 * are public fields, so the owning code attaches their click handlers. The box shows a hint text
 * when it becomes visible while empty, and clears that hint when it gets focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.UI.Controls;
using Theme = Weldalio.UI.Theme;

namespace Module.TorteLio
{
    public class ask_module : UserControl
    {
        public OkButton    request_button;
        public IconButton  reset_button;

        public TextBox     input_module = new TextBox {Height = 84, Margin   = new Thickness(6,0,6,0),
                BorderThickness = new Thickness(2), BorderBrush = Theme.ResourceBrush("Brush.Bar"), TextWrapping = TextWrapping.Wrap,};

        public ask_module()
        {
            // LastChildFill is off so the control bar keeps its natural height instead of
            // stretching to fill the remaining space.
            var panel = new DockPanel {LastChildFill = false};

            input_module.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            input_module.SetBackgroundKey("Brush.Module");
            panel.Children.Add(input_module);
            DockPanel.SetDock(input_module, Dock.Top);

            input_module.IsVisibleChanged += (sender, e) =>
            {
                // The hint is set only while the box is empty, so text the user has typed survives
                // being hidden and shown again.
                if((bool)e.NewValue && string.IsNullOrEmpty(input_module.Text))
                {
                    input_module.SetForegroundKey("Brush.Text");
                    input_module.Text = "输入你的选股问句";
                }
            };

            input_module.GotFocus += (sender, e) =>
            {
                // Both the text and the foreground brush must match the hint state before the box
                // is cleared.
                if(input_module.Text == "输入你的选股问句" && input_module.Foreground == Theme.ResourceBrush("Brush.Text"))
                {
                    input_module.Text = string.Empty;
                }
            };

            var control_panel = create_control_bar();
            panel.Children.Add(control_panel);
            DockPanel.SetDock(control_panel, Dock.Top);

            Content = panel;
        }



        /// <summary>
        /// Both buttons dock right; the first one added sits rightmost, so the reset button ends up
        /// to the left of the execute button.
        /// </summary>
        DockPanel create_control_bar()
        {
            var panel = new DockPanel {LastChildFill = false};

            request_button = new OkButton {Margin = new Thickness(4), MinWidth = 0, MinHeight = 0, Content = "执行选股"};

            panel.Children.Add(request_button);
            DockPanel.SetDock(request_button, Dock.Right);

            var todo = new WeldalioIcon("image.refresh") {Width = 12};
            reset_button = new IconButton(todo, "", "重置") {HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0,0,5,0)};

            panel.Children.Add(reset_button);
            DockPanel.SetDock(reset_button, Dock.Right);


            return panel;
        }
    }
}
