using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PrefabComponent.Business;
using Weldalio.Plugins;
using Weldalio.UI.Controls;

namespace PrefabComponent.UI
{
    /// <summary>
    /// The limit-up intensity plug-in's content: its view model's cards (LimitUpIntensityViewModel.Cards) two a
    /// row in a scrolling list, each a Limitlabel with the card's title, today's and yesterday's figures.
    /// </summary>
    public class TwoColumnCardList : UserControl
    {
        private readonly UniformGrid _grid = new UniformGrid { Columns = 2, VerticalAlignment = VerticalAlignment.Top };
        private List<(LimitlabelDataModel Data, Limitlabel Label)> _cards = new List<(LimitlabelDataModel, Limitlabel)>();
        private LimitUpIntensityViewModel _viewModel;

        public TwoColumnCardList()
        {
            Content = new WeldalioScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = _grid };
            DataContextChanged += (sender, e) => Attach(e.NewValue as LimitUpIntensityViewModel);
        }

        private void Attach(LimitUpIntensityViewModel viewModel)
        {
            if (_viewModel != null)
            {
                _viewModel.CardsChanged -= OnCardsChanged;
            }
            _viewModel = viewModel;
            _grid.Children.Clear();
            _cards = viewModel?.Cards.Select(card => (card, new Limitlabel { Margin = new Thickness(8, 8, 0, 0), BoardTitle = card.BoardTitle, BoardBrushKey = card.BoardTitleColor })).ToList()
                ?? new List<(LimitlabelDataModel, Limitlabel)>();
            foreach (var card in _cards)
            {
                _grid.Children.Add(card.Label);
            }
            if (viewModel != null)
            {
                viewModel.CardsChanged += OnCardsChanged;
                Refresh();
            }
        }

        private void OnCardsChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(Refresh));
        }

        private void Refresh()
        {
            foreach (var (data, label) in _cards)
            {
                label.TodayDataColor = data.CurrentDataColor;
                label.TodayData = data.CurrentData;
                label.YesterdayData = data.YesterdayData;
            }
        }
    }
}
