/*
 * Base for candle sub-chart indicators that may be shown without access rights or on unsupported
 * periods. HandleMaskData covers the right-hand part of the plot area with a filled rectangle, an
 * optional logo and a tip text. HandleNotDayLineData puts a centered notice in the plot area when
 * the K-line period is not daily. Subclasses supply HasRight and attach the mask visuals.
 */
using System;
using System.Windows;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization.Interface;
using System.Linq;
using Weldalio.UI;
using System.Windows.Media;
using Weldalio.Util;

namespace Weldalio.DataVisualization
{
    /// <summary>
    /// 基础字段不足的指标实现
    /// </summary>
    public abstract class CandleChargetIndicatorHandler : CandleIndicatorsBaseDataHandler
    {

        /// <summary>
        /// 幕布区域
        /// </summary>
        protected Rect _rcMask;
        /// <summary>
        /// When set, its mask canvas width limits how far right the mask may extend.
        /// </summary>
        protected IGetContainer MasterChart;
        /// <summary>
        /// 是否有权限
        /// </summary>
        public virtual bool HasRight { get; }
        /// <summary>
        /// 是否支持
        /// </summary>
        public virtual bool? IsSupported { get; }
        protected bool IsDayLine
        {
            get { return _candleDataHandler.KlinePeriod == Core.Periods.day; }
        }
        protected RectVisual _maskRect = new RectVisual();
        protected SvgVisual _maskLogo = new SvgVisual();
        protected FormattedTextVisual _maskText = new FormattedTextVisual();
        protected FormattedTextVisual _maskNotSupportedText = new FormattedTextVisual();
        protected CandleChargetIndicatorHandler(ICandleInnerDataProvider candleDataHandler) : base(candleDataHandler)
        {
        }

        /// <summary>
        /// 处理没有权限的数据
        /// </summary>
        public void HandleMaskData(string funcTipText, string geoemtryKey)
        {
            // The mask rectangle and its three visuals are reset first, so a call that returns
            // early leaves no mask behind.
            double logo_missqaure_opt = 8;
            //0、清空
            _rcMask = Rect.Empty;

            _maskRect.rectParamter.Clear();
            _maskLogo.svgParameters.Clear();
            _maskText.DataParameter.Clear();

            //1、有权限或者没数据，直接都返回
            CandleLineDataSet candleDataTempA = _candleDataHandler.GetCandleSeriesData();
            // No mask is drawn when access is granted or there are no candles.
            if (HasRight || candleDataTempA == null || candleDataTempA.points == null || candleDataTempA.points.Count == 0)
            {
                return;
            }
            double maxRight = double.MaxValue;
            if (MasterChart != null)
            {
                maxRight = MasterChart.GetElementMask().AsCanvas().ActualWidth - this.plotAreaData.RightAxisWidth;
            }
            double unitWidth = 152;
            double unitlogo = 40;
            double col = 20;
            double opt = 4;

            Rect primary_rc = plotAreaData.GetPlotArea();
            double rowH = _candleDataHandler.GetCandleSeriesData().stickWidth;
            double perWidth = _candleDataHandler.GetCandleSeriesData().stickInterval;
            double marginLeft = _candleDataHandler.GetCandleSeriesData().leftDefaultMargin;
            int rightIndex = BaseXAxisHandler.GetXAxis().value_to_index(candleDataTempA.points.Last().date_time);
            // Pixel width from the first slot up to the right edge of the last candle. With
            // rightIndex 99, stickWidth 6 and stickInterval 2: 100 × 6 + 99 × 2 = 798.
            double totalUnitWidth = ((rightIndex + 1) * rowH) + rightIndex * perWidth;
            // The mask spans 20 candles but is never narrower than 152. With width 6 and interval
            // 2: 20 × 8 − 2 = 158.
            double w = Math.Max(col * (rowH + perWidth) - perWidth, unitWidth);
            // Right-aligns the mask to the last candle and clamps it at the plot's left edge. In
            // the example: 798 − 158 = 640, plus the plot left and margin.
            double rectx = Math.Max(totalUnitWidth - w, 0) + primary_rc.Left + marginLeft;
            _rcMask = new Rect(Math.Round(rectx), Math.Round(primary_rc.Top), Math.Round(w + opt), Math.Round(primary_rc.Height));
            if (_rcMask.Right > maxRight)
            {//防止超屏幕
                // Trims the width so the mask stops before the right axis, never going below zero.
                _rcMask.Width = Math.Max(_rcMask.Width - (_rcMask.Right - maxRight), 0);
            }

            _maskRect.rectParamter.Add(new RectParameter()
            {
                rect = _rcMask,
                brush = Theme.SolidColorBrushes[BrushKeys.F2],
            });



            string cnglassText = Theme.Languages.GetCurrentLanguageText(funcTipText);
            FormattedText noPermissionGlass = Theme.Fonts.MakeFormattedText(cnglassText, Theme.SolidColorBrushes[BrushKeys.C2], Theme.Fonts.Smaller);
            // The logo height is capped at 40 and leaves room for the text below it. Logos of 12
            // or less are dropped, and the text is then centered on its own.
            double h = Math.Min(_rcMask.Height - 24 - 16, unitlogo);
            double missquare = h;
            if (h > 12)
            {
                // Centers the logo horizontally and centers the logo-plus-text block vertically
                // inside the mask.
                Rect primary_logo = new Rect(_rcMask.X + (_rcMask.Width - missquare) / 2, _rcMask.Y + (_rcMask.Height - h - logo_missqaure_opt - 16) / 2, missquare, h);
                _maskLogo.svgParameters.Add(new SvgParameter()
                {
                    rect = primary_logo,
                    imageSource = Theme.Drawings[geoemtryKey],
                });
                _maskText.DataParameter.points.Add(new FormattedTextPoint(new Point(Math.Round(_rcMask.X + (_rcMask.Width - noPermissionGlass.Width) / 2), primary_logo.Bottom + (h == 0 ? 0 : 8) + 2), noPermissionGlass));
            }
            else
            {
                _maskText.DataParameter.points.Add(new FormattedTextPoint(new Point(Math.Round(_rcMask.X + (_rcMask.Width - noPermissionGlass.Width) / 2), _rcMask.Y + (_rcMask.Height - 16) / 2), noPermissionGlass));
            }
        }
        public void HandleNotDayLineData()
        {
            _maskNotSupportedText.DataParameter.Clear();
            // The notice list is cleared before the daily check, so switching back to the daily
            // period removes the old notice.
            if (IsDayLine) return;
            string desc = !IsDayLine ? "该指标暂不支持" + _candleDataHandler.KlinePeriod.name : "";
            Rect primary_rc = plotAreaData.GetPlotArea();
            string cnglassText = Theme.Languages.GetCurrentLanguageText(desc);
            FormattedText noPermissionGlass = Theme.Fonts.MakeFormattedText(cnglassText, Theme.SolidColorBrushes[BrushKeys.C2], Theme.Fonts.Smaller);
            // Centers the text both ways inside the whole plot area.
            _maskNotSupportedText.DataParameter.points.Add(new FormattedTextPoint(new Point(Math.Round(primary_rc.X + (primary_rc.Width - noPermissionGlass.Width) / 2), Math.Round(primary_rc.Y + (primary_rc.Height - noPermissionGlass.Height) / 2)), noPermissionGlass));
        }
    }
}
