/*
 * A WPF widget for driving native modules by hand. The left panel lists module DLLs found under
 * the NativeModules folder next to the entry assembly. Choosing a module loads it into a fresh
 * NativeModuleMetaData and fills the widget list. Choosing a widget creates its native window
 * under the main window, embeds it on the right and lists its commands. Choosing a command adds
 * one empty row per parameter name, and the button sends the hosted window handle with the rows
 * joined as name=value pairs. Each step relies on the selection made in the step before it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Xml.Linq;

using Weldalio.Core.Protocols;

using Battlefield.Core;

namespace Battlefield.Engine
{
    public class NativeModulePlayer : NewWidget
    {
        private IntPtr _parent_window_handle;
        public IntPtr ParentWindowHandle { get => _parent_window_handle; private set => _parent_window_handle = value; }

        /// <summary>
        /// Holds the NativeHost for the current widget; the send handler reads the target window
        /// handle back from its Content.
        /// </summary>
        private UserControl NativeHostPad { get; } = new UserControl();

        private ComboBox ModulesComboBox { get; }
        private ComboBox WidgetsComboBox { get; }
        private ListBox CommandListBox { get; }
        private ParamsBox ParamsBox { get; }
        private Button SendCommandButton { get; } = new Button { Margin = new Thickness(4), Content = "Send Command" };

        private UserControl WidgetControlPanel { get; set; }

        /// <summary>
        /// Null until the first module is chosen, then replaced on each module selection; the
        /// widget, command and send handlers use it without a null check.
        /// </summary>
        private NativeModuleMetaData CurrentNativeModule { get; set; }

        public NativeModulePlayer()
        {
            // The handle is captured once, here; if the main window has no native window yet,
            // WindowInteropHelper returns IntPtr.Zero.
            ParentWindowHandle = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            ModulesComboBox = MakeModulesComboBox();
            WidgetsComboBox = MakeWidgetComboBox();
            this.CommandListBox = MakeCommandListBox();
            this.ParamsBox = new ParamsBox();
            // The controls are stacked top to bottom in argument order, each label above the
            // control it names.
            WidgetControlPanel = MakeModuleControlPanel(new TextBlock { Text = "Modules" }, ModulesComboBox, new TextBlock { Text = "Widgets" }, WidgetsComboBox,
                                                        new TextBlock { Text = "Commands" }, this.CommandListBox, new TextBlock { Text = "Params" }, this.ParamsBox,
                                                        this.SendCommandButton);
            // The handlers are attached only after every control exists, because they read each
            // other's selections and contents.
            ModulesComboBox.SelectionChanged += HandleModuleComboBoxSelectionChanged;
            WidgetsComboBox.SelectionChanged += this.HandleWidgetComboBoxSelectionChanged;
            this.CommandListBox.SelectionChanged += this.HandleCommandListBoxSelectionChanged;
            this.SendCommandButton.Click += this.HandleSendCommandButton;
            DockPanel.SetDock(NativeHostPad, Dock.Right);
            // The control panel docks left at a fixed width of 400, and the host pad, as the last
            // child with LastChildFill, takes the remaining space.
            DockPanel panel = new DockPanel { LastChildFill = true, Children = { WidgetControlPanel, NativeHostPad } };

            Content = panel;
        }

        private void HandleSendCommandButton(object sender, RoutedEventArgs e)
        {
            // Nothing is sent if no widget has been hosted yet, because Content is then null.
            var native_host = this.NativeHostPad.Content as NativeHost;
            if (native_host == null)
            {
                return;
            }
            var window_handle = native_host.WindowHandle;
            // The string has the form "name=value&name=value", for example "x=1&y=2", or is empty
            // when there are no parameter rows.
            this.CurrentNativeModule.SendWidgetCommand(window_handle, this.ParamsBox.ToParamValueString());
        }

        private void HandleCommandListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected_command = (sender as ListBox).SelectedItem as ListBoxItem;
            if (selected_command == null)
            {
                return;
            }
            // Command items remain after a module change clears the widget selection, so the
            // selected widget may be missing here.
            var selected_widget = this.WidgetsComboBox.SelectedItem as ComboBoxItem;
            if (selected_widget == null)
            {
                return;
            }
            // Tag and Content hold the same name here; the handlers read Tag.
            var widget_name = selected_widget.Tag as string;
            var command_name = selected_command.Tag as string;
            var param_names = this.CurrentNativeModule.GetCommandParamNames(widget_name, command_name);
            // Rows from an earlier command are cleared first, so only this command's parameters
            // are sent.
            (this.ParamsBox.Content as Panel)?.Children.Clear();
            foreach (var p_n in param_names)
            {
                this.ParamsBox.AddOrSetParam(p_n, string.Empty);
            }
        }

        private void HandleWidgetComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selected_widget = (sender as ComboBox).SelectedItem as ComboBoxItem;
            if (selected_widget == null)
            {
                return;
            }
            var widget_name = selected_widget.Tag as string;
            // Each widget selection creates a new native window and replaces the previous host in
            // the pad.
            var window_handle = this.CurrentNativeModule.CreateWidget(widget_name, this.ParentWindowHandle);
            var native_host = new NativeHost { WindowHandle = window_handle };
            this.NativeHostPad.Content = native_host;
            var command_names = this.CurrentNativeModule.GetWidgetCommands(widget_name);
            // Clearing first keeps commands of a previously selected widget out of the list.
            this.CommandListBox.Items.Clear();
            foreach (var c_n in command_names)
            {
                var item = new ListBoxItem { Content = c_n, Tag = c_n };
                this.CommandListBox.Items.Add(item);
            }
        }

        private void HandleModuleComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A new metadata object per selection, so nothing loaded for the previous module is
            // reused.
            this.CurrentNativeModule = new NativeModuleMetaData();
            var combo_box = sender as ComboBox;
            // Tag holds the full DLL path, while Content shows only the file name.
            this.CurrentNativeModule.LoadNativeModule((combo_box.SelectedItem as ComboBoxItem).Tag as string);
            var widget_names = this.CurrentNativeModule.GetWidgetNames();
            // Clearing the items also clears the widget selection, and the widget handler returns
            // early on the resulting null item.
            this.WidgetsComboBox.Items.Clear();
            foreach (var w_n in widget_names)
            {
                var item = new ComboBoxItem { Content = w_n, Tag = w_n };
                this.WidgetsComboBox.Items.Add(item);
            }
        }

        private ComboBox MakeModulesComboBox()
        {
            ComboBox combo_box = new ComboBox();
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "NativeModules");
            // The search is recursive and keeps only DLL names containing "Module". A missing
            // NativeModules folder makes GetFiles throw, which fails the constructor.
            string[] module_paths = Directory.GetFiles(path, "*Module*.dll", SearchOption.AllDirectories);
            module_paths.ToList().ForEach(m_p =>
                {
                    var file_name = Path.GetFileName(m_p);
                    var item = new ComboBoxItem { Content = file_name, Tag = m_p };
                    combo_box.Items.Add(item);
                });
            DockPanel.SetDock(combo_box, Dock.Top);
            return combo_box;
        }

        private ComboBox MakeWidgetComboBox()
        {
            ComboBox combo_box = new ComboBox();
            return combo_box;
        }

        private ListBox MakeCommandListBox()
        {
            ListBox list_box = new ListBox { Height = 200 };
            return list_box;
        }

        private UserControl MakeModuleControlPanel(params FrameworkElement[] controls)
        {
            StackPanel stack_panel = new StackPanel { Orientation = Orientation.Vertical };
            controls.ToList().ForEach(c =>
                {
                    // This overwrites any margin set earlier, so SendCommandButton's margin of 4
                    // ends up as 2.
                    c.Margin = new Thickness(2);
                    stack_panel.Children.Add(c);
                });
            UserControl panel = new UserControl { Width = 400, Content = stack_panel };
            DockPanel.SetDock(panel, Dock.Left);
            return panel;
        }

        /// <summary>
        /// No selection or state is saved; the exported configuration is an empty
        /// NativeModulePlayer element.
        /// </summary>
        public override XElement ExportConfig()
        {
            return new XElement("NativeModulePlayer");
        }

        public override XElement ExportDefaultConfig()
        {
            return this.ExportConfig();
        }

        public override void Activate() { }

        public override void Deactive() { }
    }

    /// <summary>
    /// A vertical list of name/value rows that serializes to the parameter string sent with a
    /// command.
    /// </summary>
    public class ParamsBox : UserControl
    {
        /// <summary>
        /// The same StackPanel is the Content, which is how the command handler reaches and clears
        /// the rows through Content.
        /// </summary>
        private StackPanel stack_panel { get; } = new StackPanel();

        public ParamsBox()
        {              
            this.Content = this.stack_panel;
        }

        public string ToParamValueString()
        {
            var children = this.stack_panel.Children.OfType<ParamItem>();
            var chlidren_value_string = children.Select(item => item.ToItemString());
            // With rows x=1 and y=2 the result is "x=1&y=2". Values are joined as typed, without
            // escaping, so an "&" or "=" inside a value appears unchanged in the output.
            var item_value_string = string.Join("&", chlidren_value_string);
            return item_value_string;
        }

        /// <summary>
        /// Always appends a new row; a row with the same name is not looked up or updated.
        /// </summary>
        internal void AddOrSetParam(string name, string value)
        {
            var item = new ParamItem(name, value) { Margin = new Thickness(1) };
            this.stack_panel.Children.Add(item);
        }

        public class ParamItem : UserControl
        {
            public Label NameLabel { get; } = new Label { Width = 100 };
            /// <summary>
            /// AcceptsReturn lets a value span several lines, and the line breaks are kept in
            /// ToItemString.
            /// </summary>
            public TextBox ValueBox { get; } = new TextBox { Width = 250, AcceptsReturn = true };

            public ParamItem(string name, string value)
            {
                this.ValueBox.Text = value;
                this.NameLabel.Content = name;
                DockPanel.SetDock(this.NameLabel, Dock.Left);
                DockPanel.SetDock(this.ValueBox, Dock.Left);
                var panel = new DockPanel { LastChildFill = true, Children = { NameLabel, ValueBox } };
                Content = panel;
            }

            public string ToItemString()
            {
                // NameLabel.Content was set from a string, so the cast yields the name, for
                // example "x=1" for name x and text 1.
                return $"{this.NameLabel.Content as string}={this.ValueBox.Text}";
            }
        }
    }
}
