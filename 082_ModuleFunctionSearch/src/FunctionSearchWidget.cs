using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Module.FunctionSearch
{
    /// <summary>
    /// The title bar's function search (032's and 059's title bars create it by WidgetKeys.FunctionSearch):
    /// a box whose text is looked up among the quick
    /// commands of local_function_command_provider, the hits shown in a drop-down; Enter or a click runs the
    /// chosen one. A command goes to the application's command_respond as its command_id (the title bar and
    /// the help board answer it), a page to create_page_command under its page id, and the F10 command
    /// (个股资料) opens the quotation page's F10 through active_f10_command. The security that a list or grid
    /// goes to (ISetFunctionSearchSecurity) is held as the F10 data's code.
    /// </summary>
    public class FunctionSearchWidget : Widget, ISetFunctionSearchSecurity
    {
        private readonly TextBox _input = new TextBox { Width = 120, VerticalContentAlignment = VerticalAlignment.Center };
        private readonly ListBox _hits = new ListBox { MinWidth = 120, MaxHeight = 240 };
        private readonly Popup _drop_down = new Popup { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly F10_command_data _f10 = new F10_command_data();

        public FunctionSearchWidget(FunctionSearchModule module)
            : base(module)
        {
            _drop_down.PlacementTarget = _input;
            _drop_down.Child = _hits;
            var panel = new Grid();
            panel.Children.Add(_input);
            panel.Children.Add(_drop_down);
            Child = panel;
            _input.TextChanged += (s, e) => ShowHits(_input.Text);
            _input.PreviewKeyDown += OnInputKeyDown;
            _hits.MouseLeftButtonUp += (s, e) => RunSelected();
        }

        public void SetSecurity(Security security)
        {
            _f10.code = Security.IsGood(security) ? security.Code.ToString() : string.Empty;
        }

        private void ShowHits(string text)
        {
            var key = (text ?? string.Empty).Trim();
            List<IwencaiCommand> hits = key.Length == 0 ? new List<IwencaiCommand>() : local_function_command_provider.instance.get_Iwencai_command(key);
            _hits.Items.Clear();
            foreach (var hit in hits)
                _hits.Items.Add(new ListBoxItem { Content = hit._name, Tag = hit });
            if (hits.Count > 0)
                _hits.SelectedIndex = 0;
            _drop_down.IsOpen = hits.Count > 0;
        }

        private void OnInputKeyDown(object sender, KeyEventArgs e)
        {
            if (!_drop_down.IsOpen)
                return;
            if (e.Key == Key.Down && _hits.SelectedIndex < _hits.Items.Count - 1)
                _hits.SelectedIndex++;
            else if (e.Key == Key.Up && _hits.SelectedIndex > 0)
                _hits.SelectedIndex--;
            else if (e.Key == Key.Enter)
                RunSelected();
            else if (e.Key == Key.Escape)
                _drop_down.IsOpen = false;
            else
                return;
            e.Handled = true;
        }

        private void RunSelected()
        {
            var command = (_hits.SelectedItem as ListBoxItem)?.Tag as IwencaiCommand;
            _drop_down.IsOpen = false;
            if (command == null)
                return;
            _f10.command = command;
            _input.Text = string.Empty;
            var target = Application.Current?.MainWindow;
            string value;
            if (command._datatype == IwencaiCommandType.page && command._params.TryGetValue("pageid", out value))
            {
                ConsoleCommands.create_page_command.Execute(value, target);
            }
            else if (command._datatype == IwencaiCommandType.command && command._params.TryGetValue("CommandId", out value)
                && Enum.TryParse(value, out command_id id))
            {
                if (id == command_id.stock_infomation && _f10.code.Length > 0)
                    ConsoleCommands.active_f10_command.Execute(_f10.code, target);
                else
                    ConsoleCommands.command_respond.Execute(id, target);
            }
        }
    }
}
