/*
 * Draws a grid of field titles and values for one security on two stacked drawing layers, one for
 * titles and one for values, which are the panel's only visual children. Items are laid out
 * ColumnCount to a row. The panel's Height is recomputed from the item count and a row height
 * measured from the chosen font. Update and UpdateWithoutUnderline copy formatted text, brush keys
 * and an underline flag into the matching items from a field cache, then redraw both layers.
 * BeginEdit suspends every redraw until EndEdit, which redraws everything once.
 */
using Weldalio.Api.Quotes.Cache;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Common;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.DataModel.Business;
using Weldalio.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Weldalio.Widgets.NewFieldGrid
{
    class DrawingBoard : Panel, INewThemeColorChangedInterface,IDrawingBoardSettable
    {
        #region 依赖属性
        /// <summary>
        /// Registered with a null default; the GridCellFontSizeKey getter casts the stored value to
        /// string.
        /// </summary>
        public static DependencyProperty GridCellFontSizeKeyProperty =
            DependencyProperty.Register("GridCellFontSizeKey", typeof(string), typeof(DrawingBoard), new PropertyMetadata(null));
        #endregion

        #region 属性
        /// <summary>
        /// Holds the layers in the order they were added: index 0 is the TitleSeries and index 1
        /// the ValueSeries, which ReplotTitle, ReplotValue and GetVisualChild rely on.
        /// </summary>
        public List<DrawingVisual> _series { get; set; }
            = new List<DrawingVisual>();

        /// <summary>
        /// Items per row; while it is zero or less, RecalcHeight leaves Height unchanged.
        /// </summary>
        public int ColumnCount { get; set; }

        /// <summary>
        /// Starts as NaN and is passed unchanged to both layers' Replot.
        /// </summary>
        public double ItemWidth { get; set; } = double.NaN;

        private List<DrawingBoardItem> _Items;
        public List<DrawingBoardItem> Items
        {
            get { return _Items; }
            set
            {
                // Setting the list recalculates Height but redraws only the title layer; values
                // appear after the next Update, ReplotValue or ReplotAll, and even the title
                // redraw is skipped between BeginEdit and EndEdit.
                _Items = value;
                RecalcHeight();
                if (!_IsEditStat) ReplotTitle();
            }
        }

        private string _DrawingBoardFontKeys = FontKeys.Normal;
        private bool _IsEditStat;
        /// <summary>
        /// The two price-limit fields that Update requests from the data center to decide
        /// underlining.
        /// </summary>
        private readonly List<QuoteField> ListFields = new List<QuoteField>
        {
            QuoteFields.upperlim,
            QuoteFields.lowerlim,
        };
        #endregion

        #region 构造


        public DrawingBoard()
        {
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.ClearType);

            // The order of these calls fixes the indices used by ReplotTitle (0) and ReplotValue
            // (1).
            AddSeries(new TitleSeries());
            AddSeries(new ValueSeries());

        }
        #endregion

        #region 方法
        /// <summary>
        /// Registers a layer both as a visual and as a logical child so WPF renders it, and records
        /// it in _series so GetVisualChild can return it.
        /// </summary>
        private void AddSeries(DrawingVisual visual)
        {
            this.AddVisualChild(visual);
            this.AddLogicalChild(visual);
            _series.Add(visual);
        }
        protected override int VisualChildrenCount
        {
            // Fixed at two, matching the two layers the constructor adds.
            get { return 2; }
        }
        protected override Visual GetVisualChild(int index)
        {
            // Out-of-range indexes return null instead of throwing.
            if (index < 0 || index >= 2)
            {
                return null;

            }
            return _series[index];
        }

        public string GridCellFontSizeKey
        {
            get { return (string)GetValue(GridCellFontSizeKeyProperty); }
            set { SetValue(GridCellFontSizeKeyProperty, value); }
        }


        #endregion

        #region 刷新绘制
        /// <summary>
        /// 编辑模式开始
        /// </summary>
        public void BeginEdit()
        {
            // Only sets the flag; the replot methods check it and return early.
            _IsEditStat = true;
        }

        /// <summary>
        /// 编辑模式结束,并触发刷新
        /// </summary>
        public void EndEdit() 
        {
            // Calling EndEdit without a prior BeginEdit does nothing, so no redraw happens.
            if (_IsEditStat)
            {
                _IsEditStat = false;
                ReplotAll();
            }
        }
        /// <summary>
        /// 刷新所有绘制层
        /// </summary>
        public void ReplotAll()
        {
            ReplotTitle();
            ReplotValue();
        }
        /// <summary>
        /// 刷新标题绘制层
        /// </summary>
        public void ReplotTitle()
        {
            if (_IsEditStat) return;
            (_series[0] as TitleSeries).Replot(_Items, ColumnCount, ItemWidth, ItemHeight, DrawingBoardFontKeys);
        }
        /// <summary>
        /// 刷新值绘制层
        /// </summary>
        public void ReplotValue()
        {
            if (_IsEditStat) return;
            (_series[1] as ValueSeries).Replot(_Items, ColumnCount, ItemWidth, ItemHeight, DrawingBoardFontKeys);
        }
        #endregion

        #region 尺寸调整

        /// <summary>
        /// Rounds the row count up: 7 items with ColumnCount 3 give 2 full rows plus a remainder of
        /// 1, so 3 rows, and with ItemHeight 19 Height becomes 57. Nothing changes when ColumnCount
        /// is 0 or Items is null.
        /// </summary>
        public void RecalcHeight()
        {
            if (ColumnCount > 0 && _Items != null)
            {
                var rowCount = _Items.Count / ColumnCount;
                if (_Items.Count % ColumnCount > 0) rowCount++;
                Height = rowCount * ItemHeight;
            }
        }

        /// <summary>
        /// Last applied font size, compared in the DrawingBoardFontKeys setter so the row height is
        /// remeasured only when the size changes.
        /// </summary>
        double DrawingBoardFointSize;

        /// <summary>
        /// Row height used by RecalcHeight and both layers; 19 until a font key with a different
        /// size is set.
        /// </summary>
        private double ItemHeight = 19;

        public string DrawingBoardFontKeys
        {
            get { return _DrawingBoardFontKeys; }
            set
            {
                _DrawingBoardFontKeys = value;
                // Theme.Fonts maps the key to a font size number, which is compared with
                // DrawingBoardFointSize.
                var font = Theme.Fonts[_DrawingBoardFontKeys];
                if (font != this.DrawingBoardFointSize)
                {
                    this.DrawingBoardFointSize = font;
                    //计算字型高度

                    var text = Theme.Fonts.MakeFormattedText("国国", System.Windows.Media.Brushes.White, DrawingBoardFointSize);

                    // The height of a two-character sample string at the new size, rounded up to a
                    // whole number (18.4 becomes 19), becomes the row height and Height is
                    // recomputed; the layers are not redrawn here.
                    ItemHeight =(int)Math.Ceiling(text.Height);
                    RecalcHeight();
                }
            }
        }
		#endregion
		#region 默认页签幂等更新

		public int DefaultSpacing { get; set; }

        /// <summary>
        /// Like Update but without requesting price limits: each matched item gets new text and
        /// brush and has its underline cleared. Cache entries whose field matches no item are
        /// ignored, and when several items share a field only the first is updated.
        /// </summary>
        public void UpdateWithoutUnderline(Security security,Dictionary<Field, object> cache)
        {
            // With no items configured, logs and returns without drawing.
            if (_Items == null)
            {
                Logger.Info("相应的配置：pissed", true);
                return;
            }

            foreach (var ca in cache)
            {
                var item = _Items.FirstOrDefault(it => it.field.Equals(ca.Key));
                if (item != null)
                {
                    item.value = FieldTextConverter.Convert(security, item.field, ca.Value, item.fieldValueFormat,cache);
                    item.brush = FieldColorKeyCoverter.Convert(security, item.field, cache, item.forgroudKey);
                    item.isUnderline = false;
                }
            }
            ReplotTitle();
            ReplotValue();
        }

        public async Task Update(Security security, Dictionary<Field, object> cache)
        {
            if (_Items == null)
            {
                Logger.Info("相应的配置：pissed", true);
                return;
            }
            // These stay 0 when the market is not one of the listed markets or no data comes back
            // for the security, and the underline test then runs against zero limits.
            double upperlim = 0;
            double lowerlim = 0;
            if (security.Market.IsOneOf(
                Markets.ShanghaiStockA,
                Markets.ShenzhenStockA,
                Markets.ShanghaiRisk,
                Markets.StockOff,
                Markets.QuitArrange))
            {
                // Awaits a real-time request for just the two limit fields of this one security
                // before any item is updated.
                var datawithcache = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { security }, ListFields);

                var realtimedata = new RealtimeReplyDataWithCache(datawithcache, ListFields);

                if (realtimedata.Data.ContainsKey(security))
                {
                    var r = realtimedata.Data[security];
                    upperlim = r.get_value(QuoteFields.upperlim);
                    lowerlim = r.get_value(QuoteFields.lowerlim);
                }
            }

            foreach (var ca in cache)
            {
                var item = _Items.FirstOrDefault(it => it.field.Equals(ca.Key));
                if (item != null)
                {
                    item.value = FieldTextConverter.Convert(security, item.field, ca.Value, item.fieldValueFormat, cache);
                    item.brush = FieldColorKeyCoverter.Convert(security, item.field, cache, item.forgroudKey);

                    // Only latest, high, open, low and the two limit fields can be underlined. The
                    // item's formatted text must parse as a double; the parsed number is then
                    // checked against the limits by Helpers.IsLimitUpOrLimitDown, and text that
                    // fails to parse clears the underline.
                    if (item.field.Equals(QuoteFields.latest) || item.field.Equals(QuoteFields.high) ||
                        item.field.Equals(QuoteFields.open) || item.field.Equals(QuoteFields.low)||
                        item.field.Equals(QuoteFields.upperlim)|| item.field.Equals(QuoteFields.lowerlim))
                    {
                        double val;
                        if (double.TryParse(item.value, out val))
                        {
                            if (Helpers.IsLimitUpOrLimitDown(val, upperlim, lowerlim))
                            {
                                item.isUnderline = true;
                            }
                            else
                            {
                                item.isUnderline = false;
                            }
                        }
                        else
                        {
                            item.isUnderline = false;
                        }
                    }
                    else
                    {
                        item.isUnderline = false;
                    }
                }
            }
            // Both layers are redrawn once after all items are updated, unless edit mode is on.
            ReplotTitle();
            ReplotValue();
        }
        #endregion

        #region 颜色修改响应

        public void HandleThemeColorChanged()
        {
            // A hidden board skips the redraw on a theme color change.
            if (IsVisible)
            {
                ReplotAll();
            }
        }
        #endregion
    }
    /// <summary>
    /// One grid cell: field selects which cache entry feeds it, value and brush are filled in by
    /// the converters in Update, and forgroudKey and fieldValueFormat are inputs to those
    /// converters.
    /// </summary>
    public class DrawingBoardItem
    {
        public Field field;
        public string Title;
        public string value;
        public string brush;
        public bool isUnderline;
        public FieldValueColor forgroudKey;
        public FieldValueFormat fieldValueFormat;
    }
}
