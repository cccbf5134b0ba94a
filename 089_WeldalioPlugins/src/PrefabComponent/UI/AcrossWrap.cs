using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

using PrefabComponent.Business;
using Weldalio.UI.Controls;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The key statistics board: its items (<see cref="KeyStatisticsAcrossViewModel"/>, the DataContext) two to a
    /// row, each name with its value right of it or, in the vertical layout, under it. A value at its limit price is
    /// underlined with a dashed line; a click on an item is handed to the view model. <see cref="DisplayLines"/>
    /// folds the board to that many rows.
    /// </summary>
    public class AcrossWrap : Border
    {
        private const int Columns = 2;
        private readonly UniformGrid _grid = new UniformGrid { Columns = Columns };
        private KeyStatisticsAcrossViewModel _viewModel;
        private int _displayLines = int.MaxValue;

        public AcrossWrap()
        {
            Padding = new Thickness(4, 0, 4, 0);
            Child = _grid;
            DataContextChanged += (sender, e) => Attach(e.NewValue as KeyStatisticsAcrossViewModel);
        }

        public int DisplayLines
        {
            get => _displayLines;
            set
            {
                _displayLines = value;
                Rebuild();
            }
        }

        /// <summary>The height of one row: one line of the chosen font, two in the vertical layout.</summary>
        public double RowHeight()
        {
            var fontSize = _viewModel?.FontSize ?? KeyStatisticsAcrossViewModel.FontSizeOf(TypeSizes.MaxRight);
            var lines = _viewModel?.IsVertical == true ? 2 : 1;
            return Math.Ceiling(fontSize * TextElement.GetFontFamily(this).LineSpacing * lines) + 4;
        }

        private void Attach(KeyStatisticsAcrossViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.KeyValueItems.CollectionChanged -= OnItemsChanged;
                _viewModel.PropertyChanged -= OnLayoutChanged;
            }
            _viewModel = viewModel;
            if (_viewModel != null)
            {
                _viewModel.KeyValueItems.CollectionChanged += OnItemsChanged;
                _viewModel.PropertyChanged += OnLayoutChanged;
            }
            Rebuild();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void OnLayoutChanged(object sender, PropertyChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(Rebuild));
                return;
            }

            _grid.Children.Clear();
            if (_viewModel == null)
            {
                return;
            }

            var shown = (int)Math.Min(_viewModel.KeyValueItems.Count, (long)_displayLines * Columns);
            foreach (var item in _viewModel.KeyValueItems.Take(shown))
            {
                _grid.Children.Add(MakeCell(item));
            }
        }

        private FrameworkElement MakeCell(KeyValueItemViewModel item)
        {
            var vertical = _viewModel.IsVertical;
            var name = new TextBlock
            {
                Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText(item.ItemKey, true, false),
                FontSize = _viewModel.FontSize,
                VerticalAlignment = VerticalAlignment.Center
            };
            name.SetForegroundKey(item.KeyBrushKey);
            var value = new TextBlock
            {
                FontSize = _viewModel.FontSize,
                TextAlignment = vertical ? TextAlignment.Left : TextAlignment.Right,
                VerticalAlignment = VerticalAlignment.Center
            };
            value.SetBinding(TextBlock.TextProperty, new Binding(nameof(item.ItemValue)) { Source = item });
            value.SetBinding(TextBlockExtension.ForegroundKeyProperty, new Binding(nameof(item.ValueBrushKey)) { Source = item });

            var cell = new DockPanel { Margin = new Thickness(0, 2, 8, 2), Background = Brushes.Transparent };
            DockPanel.SetDock(name, vertical ? Dock.Top : Dock.Left);
            cell.Children.Add(name);
            cell.Children.Add(value);
            cell.MouseLeftButtonUp += (sender, e) => _viewModel?.ItemClicked?.Invoke(item);

            void Decorate()
            {
                value.TextDecorations = item.IsUnerline ? LimitUnderline : null;
                cell.ToolTip = string.IsNullOrEmpty(item.Tooltips) ? null : item.Tooltips;
            }
            item.PropertyChanged += (sender, e) => Dispatcher.BeginInvoke(new Action(Decorate));
            Decorate();
            return cell;
        }

        private static readonly TextDecorationCollection LimitUnderline = new TextDecorationCollection
        {
            new TextDecoration(TextDecorationLocation.Underline, new Pen(Brushes.Gray, 1) { DashStyle = DashStyles.Dash }, 0, TextDecorationUnit.FontRecommended, TextDecorationUnit.FontRecommended)
        };
    }
}
