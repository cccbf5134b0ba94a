/*
 * A static access point for trade-line styling on trend and candle charts, read live from
 * ChartConfig.Instance.TradeOperation. The style properties pass the config entries straight
 * through, so callers see edits as soon as they are made. The two price-cage pens are built
 * lazily. Each getter compares the current line setting with a cloned snapshot of the setting its
 * pen was built from, and rebuilds pen and snapshot only when the pen is missing or the setting
 * differs. ReloadPen rebuilds both pens on demand and leaves the snapshots as they are.
 */
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using static Weldalio.UI.Theme;

namespace Weldalio.DataVisualization.Interface
{
    /// <summary>
    /// The only state held here is the two cached pens and their two snapshots; every other member
    /// forwards to the config.
    /// </summary>
    public static class TradeConfing
    {
        #region 交易线样式设置
        /// <summary>
        /// 交易BTSPoint线样式设置
        /// </summary>
        public static CommonLine TrendBTSPoint
        {
            // Read through on every access, so nothing is cached for the style properties.
            get { return ChartConfig.Instance.TradeOperation.TrendBTSPoint; }
        }
        /// <summary>
        /// 交易持仓线样式设置
        /// </summary>
        public static CommonLine TrendPositionLine
        {
            get { return ChartConfig.Instance.TradeOperation.TrendPositionLine; }
        }
        /// <summary>
        /// 交易委托线样式设置
        /// </summary>
        public static TradeEndalriVo TrendEndalriVo
        {
            get { return ChartConfig.Instance.TradeOperation.TrendEndalriVo; }
        }
        /// <summary>
        /// Same type as TrendEndalriVo, but it reads a separate config entry.
        /// </summary>
        public static TradeEndalriVo TrendConditionOrderLine
        {
            get { return ChartConfig.Instance.TradeOperation.TrendConditionOrderLine; }
        }

        /// <summary>
        /// K线交易BTSPoint线样式设置
        /// </summary>
        public static CommonLine CandleBTSPoint
        {
            get { return ChartConfig.Instance.TradeOperation.CandleBTSPoint; }
        }
        /// <summary>
        /// K线交易持仓线样式设置
        /// </summary>
        public static CommonLine CandlePositionLine
        {
            get { return ChartConfig.Instance.TradeOperation.CandlePositionLine; }
        }

        /// <summary>
        /// K线交易条件单线样式设置
        /// </summary>
        public static TradeEndalriVo CandleConditionOrderLine
        {
            get { return ChartConfig.Instance.TradeOperation.CandleConditionOrderLine; }
        }



        /// <summary>
        /// 分时图-价格笼子上破线设置
        /// </summary>
        private static StandardLine _oldPriceCageUpperLine { get; set; } = new StandardLine();
        public static Pen PriceCageUpperPen
        {
            get
            {
                // All four settings are read on every call, even when the cached pen is returned
                // unchanged.
                var _key = ChartConfig.Instance.TradeOperation.PriceCageUpper.BrushKey;
                var _lineThickness = ChartConfig.Instance.TradeOperation.PriceCageUpper.LineThickness;
                var _opacity = ChartConfig.Instance.TradeOperation.PriceCageUpper.Opacity;
                var _gridType = ChartConfig.Instance.TradeOperation.PriceCageUpper.LineType;

                // Rebuilds when no pen exists yet, or when the snapshot no longer equals the
                // current setting. The backing field starts null, so the first call always builds.
                // For example, if Equals takes thickness into account and LineThickness goes from
                // 1 to 2, the snapshot still holds 1, the check fails, and a new pen is made.
                if (_priceCageUpperPen == null || !_oldPriceCageUpperLine.Equals(ChartConfig.Instance.TradeOperation.PriceCageUpper))
                {
                    // 获取线段延伸类型的枚举
                    DashStyle _dashStyle = ChartConfigManager.GetDashStyle(_gridType);
                    // The dash style is derived from the line type through ChartConfigManager, so
                    // a change of line type alone also yields a new pen.
                    _priceCageUpperPen = Pens.MakePen(_key, _lineThickness, _opacity, _dashStyle);
                    // The snapshot is a clone, not the config object itself. A shared reference
                    // would always equal the setting, so the pen would never refresh after an
                    // edit.
                    _oldPriceCageUpperLine = ChartConfig.Instance.TradeOperation.PriceCageUpper.Clone();
                }
                return _priceCageUpperPen;
            }
            // The setter is private, and only ReloadPen assigns through it.
            private set
            {
                _priceCageUpperPen = value;
            }
        }

        /// <summary>
        /// 分时图-价格笼子下破线设置
        /// </summary>
        private static StandardLine _oldPriceCageLowerLine { get; set; } = new StandardLine();
        public static Pen PriceCageLowerPen
        {
            get
            {
                var _key = ChartConfig.Instance.TradeOperation.PriceCageLower.BrushKey;
                var _lineThickness = ChartConfig.Instance.TradeOperation.PriceCageLower.LineThickness;
                var _opacity = ChartConfig.Instance.TradeOperation.PriceCageLower.Opacity;
                var _gridType = ChartConfig.Instance.TradeOperation.PriceCageLower.LineType;

               
                // Same rebuild rule as the upper pen, checked against the lower-line snapshot.
                if (_priceCageLowerPen == null || !_oldPriceCageLowerLine.Equals(ChartConfig.Instance.TradeOperation.PriceCageLower))
                {
                    // 获取线段延伸类型的枚举
                    DashStyle _dashStyle = ChartConfigManager.GetDashStyle(_gridType);
                    _priceCageLowerPen = Pens.MakePen(_key, _lineThickness, _opacity, _dashStyle);
                    _oldPriceCageLowerLine = ChartConfig.Instance.TradeOperation.PriceCageLower.Clone();
                }
                return _priceCageLowerPen;
            }
            private set
            {
                _priceCageLowerPen = value;
            }
        }

        /// <summary>
        /// Both fields start null, which forces a build on the first get.
        /// </summary>
        private static Pen _priceCageUpperPen;
        private static Pen _priceCageLowerPen;
        /// <summary>
        /// Rebuilds both pens straight from the current settings, whatever the snapshots hold. The
        /// snapshots are not updated. On the next get, if the setting still equals the last lazily
        /// built snapshot, the reloaded pen is returned; otherwise the pen is built again.
        /// </summary>
        public static void ReloadPen()
        {
            // Uses the same inputs as the getter: brush key, thickness, opacity, and the dash
            // style from the line type.
            PriceCageUpperPen = Pens.MakePen(ChartConfig.Instance.TradeOperation.PriceCageUpper.BrushKey, ChartConfig.Instance.TradeOperation.PriceCageUpper.LineThickness, ChartConfig.Instance.TradeOperation.PriceCageUpper.Opacity, ChartConfigManager.GetDashStyle(ChartConfig.Instance.TradeOperation.PriceCageUpper.LineType));
            PriceCageLowerPen = Pens.MakePen(ChartConfig.Instance.TradeOperation.PriceCageLower.BrushKey, ChartConfig.Instance.TradeOperation.PriceCageLower.LineThickness, ChartConfig.Instance.TradeOperation.PriceCageLower.Opacity, ChartConfigManager.GetDashStyle(ChartConfig.Instance.TradeOperation.PriceCageLower.LineType));
        }
        #endregion
    }
}
