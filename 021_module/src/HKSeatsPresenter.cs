using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Weldalio.Core;
using Weldalio.Sdk;

namespace module
{
    /// <summary>
    /// Turns one side's broker groups into the rows of the seat list: per group a head row with its
    /// level number, that level's price and count (coloured against the previous close), then one
    /// row per broker with its code and name.
    /// </summary>
    public class HKSeatsPresenter
    {
        private readonly string _prevClose;

        /// <summary>
        /// The rows need only the previous close: the widget shows each side (tradingType) of the
        /// security in its own list.
        /// </summary>
        public HKSeatsPresenter(Security security, TradingType tradingType, string prevClose)
        {
            _prevClose = prevClose;
        }

        /// <summary>
        /// Group i takes its level from indexList[i] (its own Index when the list is shorter); level
        /// n reads prices[n-1] and counts[n-1], "--" past their end.
        /// </summary>
        public IEnumerable GetListItemSource(ObservableCollection<HKSeatsItem> items, List<string> indexList, List<string> prices, List<string> counts)
        {
            var rows = new List<ListBoxItem>();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                var index = i < indexList.Count && !string.IsNullOrEmpty(indexList[i]) ? indexList[i] : item.Index;
                int.TryParse(index, out var level);
                var price = level >= 1 && level <= prices.Count ? prices[level - 1] : "--";
                var count = level >= 1 && level <= counts.Count ? counts[level - 1] : "--";
                var head = new ListBoxItem { Content = index + "  " + price + "  " + count };
                if (double.TryParse(price, out var p) && double.TryParse(_prevClose, out var close) && p != close)
                {
                    head.Foreground = p > close ? QuickBrushes.DataRise : QuickBrushes.DataFall;
                }
                rows.Add(head);
                var names = item.ListName;
                for (int j = 0; j < item.ListCode.Count; j++)
                {
                    rows.Add(new ListBoxItem { Content = item.ListCode[j] + "  " + names[j] });
                }
            }
            return rows;
        }
    }
}
