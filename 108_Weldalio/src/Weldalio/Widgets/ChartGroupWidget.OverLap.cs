using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The chart group's answer to an overlay removed on its candle chart (CandlePack.OverLap's delete
    /// button).
    /// </summary>
    public partial class ChartGroupWidget
    {
        /// <summary>
        /// The overlay title row keeps only the labels of the securities still overlaid: each label stands in
        /// the column of its colour slot, and a removed overlay's slot is -1 by now.
        /// </summary>
        public void add_remove_over_lab_old()
        {
            if (title_dock_over_lap == null || !(_candle_navi?.series_pack is CandlePack pack))
                return;
            var used = pack.list_over_lap.Where(o => o.color_index >= 0).Select(o => o.color_index).ToList();
            foreach (UIElement label in title_dock_over_lap.Children.OfType<UIElement>().ToList())
            {
                if (!used.Contains(Grid.GetColumn(label)))
                    title_dock_over_lap.Children.Remove(label);
            }
        }
    }
}
