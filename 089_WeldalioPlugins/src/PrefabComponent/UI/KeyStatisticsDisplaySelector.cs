using System.Windows;
using System.Windows.Controls;

using PrefabComponent.Business;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The key statistics board's display-style pop-up (its DataContext a <see cref="KeyStatisticsDisplayViewModel"/>):
    /// the font size (小, 中, 大) and where the values stand (数据在右, 数据在下), the names the plug-in reports the
    /// choices under. Picking one sets it on the view model, which tells the plug-in.
    /// </summary>
    public class KeyStatisticsDisplaySelector : Border
    {
        private readonly StackPanel _panel = new StackPanel { Margin = new Thickness(8, 4, 8, 4) };

        public KeyStatisticsDisplaySelector()
        {
            Child = _panel;
            SetResourceReference(BackgroundProperty, "Brush.Control");
            DataContextChanged += (sender, e) => Build(e.NewValue as KeyStatisticsDisplayViewModel);
        }

        private void Build(KeyStatisticsDisplayViewModel viewModel)
        {
            _panel.Children.Clear();
            if (viewModel == null)
            {
                return;
            }

            AddChoice(viewModel, "小", "TypeSize", () => viewModel.TypeSize == TypeSizes.Small, () => viewModel.TypeSize = TypeSizes.Small);
            AddChoice(viewModel, "中", "TypeSize", () => viewModel.TypeSize == TypeSizes.Medium, () => viewModel.TypeSize = TypeSizes.Medium);
            AddChoice(viewModel, "大", "TypeSize", () => viewModel.TypeSize == TypeSizes.MaxRight, () => viewModel.TypeSize = TypeSizes.MaxRight);
            _panel.Children.Add(new Separator());
            AddChoice(viewModel, "数据在右", "DataDirection", () => viewModel.DataDirection == DataDirection.Horizontal, () => viewModel.DataDirection = DataDirection.Horizontal);
            AddChoice(viewModel, "数据在下", "DataDirection", () => viewModel.DataDirection == DataDirection.Vertical, () => viewModel.DataDirection = DataDirection.Vertical);
        }

        private void AddChoice(KeyStatisticsDisplayViewModel viewModel, string text, string group, System.Func<bool> isChosen, System.Action choose)
        {
            var button = new RadioButton { Content = text, GroupName = group, Margin = new Thickness(0, 2, 0, 2), IsChecked = isChosen() };
            button.SetResourceReference(Control.ForegroundProperty, "Brush.C2");
            button.Checked += (sender, e) => choose();
            viewModel.PropertyChanged += (sender, e) => button.IsChecked = isChosen();
            _panel.Children.Add(button);
        }
    }
}
