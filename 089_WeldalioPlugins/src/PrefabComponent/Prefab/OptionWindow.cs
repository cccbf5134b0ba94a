using System.Windows;
using System.Windows.Controls;

using PrefabComponent.Business;
using PrefabComponent.ViewModel;
using Weldalio.UI.Controls;

namespace PrefabComponent.Prefab
{
    /// <summary>
    /// The key statistics board's field editor: the available fields on the left, the
    /// shown ones (in board order) on the right; add, remove, up and down move the picked field, reset puts the
    /// system's choice back, confirm hands the lists to the view model (which tells the plug-in) and closes, cancel
    /// closes and keeps the saved choice.
    /// </summary>
    public class OptionWindow : WeldalioWindow
    {
        private readonly KeyStatisticsViewModel _viewModel;
        private readonly ListBox _available = new ListBox { Width = 180 };
        private readonly ListBox _selected = new ListBox { Width = 180 };

        private OptionWindow(Window owner, KeyStatisticsViewModel viewModel)
            : base(needMinimizeButton: false, needMaximizeButton: false)
        {
            _viewModel = viewModel;
            Owner = owner;
            Width = 520;
            Height = 420;
            WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner;
            SetResourceReference(TitleProperty, "KeyStatistics.EditIndicator");
            _available.ItemsSource = viewModel.AvailableOptions;
            _selected.ItemsSource = viewModel.SelectedOptions;
            _available.MouseDoubleClick += (sender, e) => viewModel.SelectOption(_available.SelectedItem as OptionItemViewModel);
            _selected.MouseDoubleClick += (sender, e) => viewModel.UnselectOption(_selected.SelectedItem as OptionItemViewModel);

            var moves = new StackPanel { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
            moves.Children.Add(MakeButton("Common.Add", () => viewModel.SelectOption(_available.SelectedItem as OptionItemViewModel)));
            moves.Children.Add(MakeButton("Common.Delete", () => viewModel.UnselectOption(_selected.SelectedItem as OptionItemViewModel)));
            moves.Children.Add(MakeIconButton("DrawingGroup.Up", -1));
            moves.Children.Add(MakeIconButton("DrawingGroup.Down", 1));

            var reset = MakeButton("Common.ResetDefault", viewModel.ResetOptions);
            var confirm = MakeButton("Common.DialogOK", Confirm);
            confirm.IsDefault = true;
            var cancel = MakeButton("Common.DialogCancel", () => DialogResult = false);
            cancel.IsCancel = true;
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            buttons.Children.Add(reset);
            buttons.Children.Add(confirm);
            buttons.Children.Add(cancel);

            var lists = new DockPanel();
            DockPanel.SetDock(_available, Dock.Left);
            DockPanel.SetDock(moves, Dock.Left);
            lists.Children.Add(_available);
            lists.Children.Add(moves);
            lists.Children.Add(_selected);

            var panel = new DockPanel { Margin = new Thickness(12) };
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(lists);
            Content = panel;
        }

        public static OptionWindow MakeOptionWindow(Window owner, KeyStatisticsViewModel viewModel)
        {
            return new OptionWindow(owner, viewModel);
        }

        private static Button MakeButton(string contentKey, System.Action action)
        {
            var button = new Button { MinWidth = 72, Margin = new Thickness(4) };
            button.SetContentKey(contentKey);
            button.Click += (sender, e) => action();
            return button;
        }

        private FrameworkElement MakeIconButton(string geometryKey, int offset)
        {
            var icon = new WeldalioIcon { IconGeometryKey = geometryKey, IconFillKey = Weldalio.UI.BrushKeys.Gray8, Margin = new Thickness(4), Cursor = System.Windows.Input.Cursors.Hand };
            icon.MouseUp += (sender, e) =>
            {
                var item = _selected.SelectedItem as OptionItemViewModel;
                _viewModel.MoveOption(item, offset);
                _selected.SelectedItem = item;
            };
            return icon;
        }

        private void Confirm()
        {
            _viewModel.ConfirmOptions();
            DialogResult = true;
        }
    }
}
