using System.Windows;
using System.Windows.Controls;
using Weldalio.UI.Controls;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The indicator-creation dialog that the AI page opens (041's Util_cef_dispatch.ToolCalls):
    /// the name and description boxes (20 and 1000 characters, as the caller cuts them), the confirm button
    /// under the view model's key and a cancel button. Confirming writes the boxes back into the view model and
    /// answers true; closing otherwise answers false and leaves the view model as it was.
    /// </summary>
    public class AigcCreateIndicatorWindow : WeldalioWindow
    {
        private readonly AigcCreateIndicatorDialogViewModel _viewModel;
        private readonly TextBox _nameBox = new TextBox { MaxLength = 20, Margin = new Thickness(0, 0, 0, 8) };
        private readonly TextBox _descriptionBox = new TextBox
        {
            MaxLength = 1000,
            AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        private AigcCreateIndicatorWindow(AigcCreateIndicatorDialogViewModel viewModel)
            : base(needMinimizeButton: false, needMaximizeButton: false)
        {
            _viewModel = viewModel;
            Width = 420;
            Height = 320;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = Application.Current?.MainWindow;
            _nameBox.Text = viewModel.IndicatorName ?? string.Empty;
            _descriptionBox.Text = viewModel.IndicatorDescription ?? string.Empty;

            var confirm = new Button { MinWidth = 80, Margin = new Thickness(0, 0, 8, 0), IsDefault = true };
            confirm.SetContentKey(viewModel.ConfirmButtonKey);
            confirm.Click += (sender, e) => Confirm();
            var cancel = new Button { MinWidth = 80, IsCancel = true };
            cancel.SetContentKey("Common.DialogCancel");

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(confirm);
            buttons.Children.Add(cancel);

            var panel = new DockPanel { Margin = new Thickness(12) };
            DockPanel.SetDock(_nameBox, Dock.Top);
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(_nameBox);
            panel.Children.Add(buttons);
            panel.Children.Add(_descriptionBox);
            Content = panel;
        }

        public static AigcCreateIndicatorWindow MakeEditWindow(AigcCreateIndicatorDialogViewModel viewModel)
        {
            return new AigcCreateIndicatorWindow(viewModel);
        }

        private void Confirm()
        {
            _viewModel.IndicatorName = _nameBox.Text;
            _viewModel.IndicatorDescription = _descriptionBox.Text;
            DialogResult = true;
        }
    }
}
