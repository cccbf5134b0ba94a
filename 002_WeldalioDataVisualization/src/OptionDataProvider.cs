using Weldalio.Core;
using Weldalio.Interface;

using System.Collections.Generic;
using System.Windows.Media;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 期权专属数据
    /// </summary>
    public class OptionDataProvider
    {
        /// <summary>
        /// 证券对应的期权类型
        /// </summary>
        public Dictionary<Security, OptionType> SecurityTypeDic = new Dictionary<Security, OptionType>();

        /// <summary>
        /// 实值区间背景色
        /// </summary>
        public Brush InMoneyBackground = UI.Theme.SolidColorBrushes.MakeOpacityBrush(UI.BrushKeys.Red6, 0.04);

        /// <summary>
        /// 虚值区间背景色
        /// </summary>
        public Brush OutMoneyBackground = UI.Theme.SolidColorBrushes.MakeOpacityBrush(UI.BrushKeys.Green6, 0.04);
    }
}
