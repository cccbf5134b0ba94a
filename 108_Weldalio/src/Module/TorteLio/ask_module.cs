/*
 * Provides the input area for a stock-selection question: a wrapping multi-line text box with
 * prompt-text behaviour and a control bar holding a run button and a reset icon button. The
 * buttons and text box are public fields and no click handlers are attached here, so the owning
 * code wires the buttons and reads input_module.Text.
 */
using System.ComponentModel.Composition;
using System.Net.Http;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using System.Windows;
using System.Windows.Controls;

namespace Module.TorteLio
{
    public class ask_module : UserControl
    {
        public OkButton request_button;
        public IconButton reset_button;
        public TextBox input_module = new TextBox() { Height = 84, Margin = new Thickness(6, 0, 6, 0), BorderThickness = new Thickness(2), BorderBrush = Theme.ResourceBrush(BrushKeys.Bar), TextWrapping = TextWrapping.Wrap, };
        public ask_module()
        {
            DockPanel body_panel = new DockPanel() { LastChildFill = false };
            input_module.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextBoxExtension.SetBackgroundKey(input_module, BrushKeys.Module);
            body_panel.Children.Add(input_module);
            DockPanel.SetDock(input_module, Dock.Top);
            // Whenever the box becomes visible with empty text, the prompt is written into it
            // using the Text brush key as foreground, so the prompt reappears after the box is
            // cleared and then hidden and shown again.
            input_module.IsVisibleChanged += (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    if (string.IsNullOrEmpty(input_module.Text))
                    {
                        TextBoxExtension.SetForegroundKey(input_module, BrushKeys.Text);
                        input_module.Text = "输入你的选股问句";
                    }
                }
            };
            input_module.GotFocus += (sender, e) =>
            {
                // The prompt is cleared on focus only when both the text and the foreground brush
                // match the prompt state; user text identical to the prompt is cleared too if the
                // foreground still matches.
                if (input_module.Text == "输入你的选股问句" && input_module.Foreground == Theme.ResourceBrush(BrushKeys.Text))
                {
                    input_module.Text = string.Empty;
                }
            };
            var control_bar = create_control_bar();
            body_panel.Children.Add(control_bar);
            DockPanel.SetDock(control_bar, Dock.Top);

            this.Content = body_panel;
        }

        private DockPanel create_control_bar()
        {
            // LastChildFill is off so the right-docked buttons keep their natural size;
            // request_button is added first and therefore sits at the far right, with reset_button
            // to its left.
            DockPanel panel = new DockPanel() { LastChildFill = false};


            // search button
            request_button = new OkButton() { Margin = new Thickness(4), MinWidth=0,MinHeight=0, Content = "执行选股" };
            panel.Children.Add(request_button);
            DockPanel.SetDock(request_button, Dock.Right);

            // refresh button
            WeldalioIcon icon = new WeldalioIcon("image.refresh") { Width = 12d };
            reset_button = new IconButton(icon, "", "重置") { HorizontalAlignment=HorizontalAlignment.Right,Margin = new Thickness(0,0,5,0)};
            panel.Children.Add(reset_button);
            DockPanel.SetDock(reset_button, Dock.Right);
            return panel;
        }
    }
}
