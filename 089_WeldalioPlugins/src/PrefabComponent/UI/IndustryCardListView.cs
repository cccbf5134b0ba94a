using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using PrefabComponent.Business;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The cards of its DataContext's IndustryCardListViewModel, two a row: the index's name over its change in
    /// the rise or fall colour. A click selects the card's index, a double click opens it.
    /// </summary>
    public class IndustryCardListView : ItemsBoundView<IndustryCardListViewModel>
    {
        private readonly UniformGrid _cards = new UniformGrid { Columns = 2, VerticalAlignment = VerticalAlignment.Top };

        public IndustryCardListView()
        {
            Content = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = _cards };
        }

        protected override INotifyCollectionChanged ItemsOf(IndustryCardListViewModel viewModel) => viewModel.Cards;

        protected override void ShowItems()
        {
            _cards.Children.Clear();
            if (ViewModel == null)
            {
                return;
            }
            foreach (var card in ViewModel.Cards)
            {
                var name = new TextBlock { Text = card.Name, HorizontalAlignment = HorizontalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
                name.SetForegroundKey(BrushKeys.T1);
                var change = new TextBlock { Text = card.ChangeText, HorizontalAlignment = HorizontalAlignment.Center, FontSize = 16 };
                change.SetForegroundKey(card.Change > 0 ? BrushKeys.DataRise : card.Change < 0 ? BrushKeys.DataFall : BrushKeys.T1);
                var panel = new StackPanel { Margin = new Thickness(4) };
                panel.Children.Add(name);
                panel.Children.Add(change);
                var border = new Border { Margin = new Thickness(4), BorderThickness = new Thickness(1), Child = panel, Cursor = Cursors.Hand };
                border.SetBorderBrushKey(BrushKeys.L2);
                border.MouseLeftButtonDown += (sender, e) =>
                {
                    if (e.ClickCount == 2)
                    {
                        ViewModel?.Open(card);
                    }
                    else
                    {
                        ViewModel?.Select(card);
                    }
                };
                _cards.Children.Add(border);
            }
        }
    }
}
