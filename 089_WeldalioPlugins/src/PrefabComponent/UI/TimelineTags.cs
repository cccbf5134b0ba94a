using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrefabComponent.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The market-move timeline of its DataContext's MarketVolatilityViewModel: each move's time and title over
    /// its stock tags (name and rise rate); a click on a tag hands its security to the tag's action.
    /// </summary>
    public class TimelineTags : ItemsBoundView<MarketVolatilityViewModel>
    {
        private readonly StackPanel _items = new StackPanel();

        public TimelineTags()
        {
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = _items };
        }

        protected override INotifyCollectionChanged ItemsOf(MarketVolatilityViewModel viewModel) => viewModel.TimeLineCollection;

        protected override void ShowItems()
        {
            _items.Children.Clear();
            if (ViewModel == null)
            {
                return;
            }
            foreach (var item in ViewModel.TimeLineCollection)
            {
                var time = new TextBlock { Text = item.EventTimelineModel.Time, Margin = new Thickness(0, 0, 6, 0) };
                time.SetForegroundKey(BrushKeys.Gray9);
                var title = new TextBlock { Text = item.EventTimelineModel.Description, TextWrapping = TextWrapping.Wrap };
                title.SetForegroundKey(BrushKeys.T1);
                var head = new DockPanel();
                DockPanel.SetDock(time, Dock.Left);
                head.Children.Add(time);
                head.Children.Add(title);
                var tags = new WrapPanel { Margin = new Thickness(0, 2, 0, 0) };
                foreach (var tag in item.Content.MultiTagsCollection)
                {
                    var name = new TextBlock { Text = tag.MultiTagsModel.Key, Cursor = Cursors.Hand };
                    name.SetForegroundKey(tag.MultiTagsModel.KeyForegroundKey);
                    name.MouseLeftButtonUp += (sender, e) => tag.KeyClickedAction?.Invoke(tag.MultiTagsModel.Extension);
                    var value = new TextBlock { Text = tag.MultiTagsModel.Value, Margin = new Thickness(4, 0, 0, 0) };
                    value.SetForegroundKey(tag.MultiTagsModel.Value.StartsWith("+") ? BrushKeys.DataRise : tag.MultiTagsModel.Value.StartsWith("-") ? BrushKeys.DataFall : BrushKeys.T1);
                    var pair = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 10, 0) };
                    pair.Children.Add(name);
                    pair.Children.Add(value);
                    tags.Children.Add(pair);
                }
                var entry = new StackPanel { Margin = new Thickness(4, 2, 4, 6) };
                entry.Children.Add(head);
                entry.Children.Add(tags);
                _items.Children.Add(entry);
            }
        }
    }
}
