/*
 * Holds option-grid state: a latest price, an option type per security, and red and green brushes
 * at 0.04 opacity, built once from the theme when the provider is created.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Widgets.NewSecurityGrid
{
    public class OptionDataProvider
    {
        public double LatsetPrice { get; set; }

        public Dictionary<Security, OptionType> SecurityTypeDic = new();

        public Brush InMoneyBackground = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Red6, 0.04);
        public Brush OutMoneyBackground = Theme.SolidColorBrushes.MakeOpacityBrush(BrushKeys.Green6, 0.04);
    }
}
