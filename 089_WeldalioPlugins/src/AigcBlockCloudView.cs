using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PrefabComponent.UI;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Weldalio.Plugins
{
    /// <summary>
    /// The block cloud over its DataContext's AigcBlockCloudViewModel: the items "name(count)" side by side,
    /// the text the larger the more stocks at the limit (12 to 24), in the rise colour; a click on one goes
    /// to the view model. EmptyText shows while there is no item (its plug-in sets the text).
    /// </summary>
    public class AigcBlockCloudView : ItemsBoundView<AigcBlockCloudViewModel>
    {
        private const double SmallestFont = 12;
        private const double LargestFont = 24;

        private readonly WrapPanel _cloud = new WrapPanel { Margin = new Thickness(4) };

        public AigcBlockCloudView()
        {
            EmptyText = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            EmptyText.SetForegroundKey(BrushKeys.T3);
            var grid = new Grid();
            grid.Children.Add(new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = _cloud });
            grid.Children.Add(EmptyText);
            Content = grid;
        }

        public TextBlock EmptyText { get; }

        protected override INotifyCollectionChanged ItemsOf(AigcBlockCloudViewModel viewModel) => viewModel.Items;

        protected override void ShowItems()
        {
            _cloud.Children.Clear();
            var items = ViewModel?.Items.ToList();
            EmptyText.Visibility = items == null || items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            if (items == null || items.Count == 0)
            {
                return;
            }
            var most = items.Max(item => item.LimitUpCount);
            foreach (var item in items)
            {
                var text = new TextBlock
                {
                    Text = item.ToString(),
                    Margin = new Thickness(6, 4, 6, 4),
                    Cursor = Cursors.Hand,
                    FontSize = SmallestFont + (LargestFont - SmallestFont) * item.LimitUpCount / most,
                };
                text.SetForegroundKey(BrushKeys.DataRise);
                text.MouseLeftButtonUp += (sender, e) => ViewModel?.Click(item);
                _cloud.Children.Add(text);
            }
        }
    }
}
