/*
 * A user control with a multi-line input box for a stock-pick question and a control bar holding a
 * request button and a reset button. The input box shows a grey placeholder when it becomes
 * visible while empty, and it clears that placeholder on focus. The buttons are public fields so
 * that the owner can attach their handlers.
 */
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System.Net.Http;
using Newtonsoft.Json;
using Weldalio.Core.Interfaces;
using Weldalio.Core;
namespace Weldalio.Widgets
{
    public class ask_module : UserControl
    {
        /// <summary>
        /// The button text comes from the "ExisIndictor.PerformStockPicks" UI text key, set in
        /// create_control_bar.
        /// </summary>
        public Button request_button;

        public IconButton reset_button;

        public TextBox input_module;
        public ask_module()
        {
            TextBox textBox = new TextBox
            {
                Height = 84.0,
                Margin = new Thickness(6.0, 0.0, 6.0, 0.0),
                BorderThickness = new Thickness(2.0),
                TextWrapping = TextWrapping.Wrap
            };
            input_module = textBox;
            textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            TextBoxExtension.SetBackgroundKey(input_module, BrushKeys.F1);
            DockPanel dockPanel = new DockPanel
            {
                LastChildFill = false
            };
            dockPanel.Children.Add(input_module);
            DockPanel.SetDock(input_module, Dock.Top);
            // The placeholder is written only when the box turns visible and holds no text, so
            // text the user typed survives hiding and showing the box again.
            input_module.IsVisibleChanged += (sender, e)=> {
                if ((bool)e.NewValue && string.IsNullOrEmpty(input_module.Text))
                {
                    TextBoxExtension.SetForegroundKey(input_module, BrushKeys.C2);
                    input_module.Text = "输入你的选股问句";
                }
                
            };
            input_module.GotFocus += (sender, e) =>
            {
                // Clears only the placeholder and drops the C2 foreground key, so typed text
                // shows in the normal color.
                if (input_module.Text == "输入你的选股问句" && input_module.Foreground == Theme.Brushes[Weldalio.UI.BrushKeys.C2])
                {
                    input_module.Text = string.Empty;
                    input_module.ClearValue(Control.ForegroundProperty);
                }
            };
            DockPanel controlBar = create_control_bar();
            dockPanel.Children.Add(controlBar);
            DockPanel.SetDock(controlBar, Dock.Top);
            base.Content = dockPanel;
        }

        /// <summary>
        /// Both buttons dock Right, and the first one added takes the outermost slot, so the
        /// request button sits at the far right with reset to its left. Because LastChildFill is
        /// false, the reset button keeps its natural width instead of stretching.
        /// </summary>
        private DockPanel create_control_bar()
        {
            DockPanel dockPanel = new DockPanel
            {
                LastChildFill = false
            };
            request_button = new Button
            {
                Margin = new Thickness(4.0)
            };
            request_button.set_ui_text("ExisIndictor.PerformStockPicks");
            dockPanel.Children.Add(request_button);
            DockPanel.SetDock(request_button, Dock.Right);
            // The chained assignment stores the new IconButton in both the local and the
            // reset_button field. Its tooltip or text comes from the "ExisIndictor.ResetIndex"
            // key.
            IconButton icon_button = reset_button = new IconButton(new WeldalioIcon("image.refresh")
            {
                SizePattern = IconSizePattern.S
            }, "", "ExisIndictor.ResetIndex")
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(4.0)
            };
            dockPanel.Children.Add(reset_button);
            DockPanel.SetDock(reset_button, Dock.Right);
           
            return dockPanel;
        }

        /// <summary>
        /// Applies the same placeholder rule as the IsVisibleChanged lambda in the constructor.
        /// </summary>
        void on_input_visible_changed(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && string.IsNullOrEmpty(input_module.Text))
            {
                TextBoxExtension.SetForegroundKey(input_module, BrushKeys.C2);
                input_module.Text = "输入你的选股问句";
            }
        }

        /// <summary>
        /// Applies the same rule as the GotFocus lambda in the constructor: clear the text only
        /// while it is the placeholder shown in the C2 brush.
        /// </summary>
        void on_input_got_focus(object sender, RoutedEventArgs e)
        {
            if (input_module.Text == "输入你的选股问句" && input_module.Foreground == Theme.Brushes[Weldalio.UI.BrushKeys.C2])
            {
                input_module.Text = string.Empty;
                input_module.ClearValue(Control.ForegroundProperty);
            }
        }

    }
}
