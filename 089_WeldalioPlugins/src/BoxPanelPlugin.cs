/*
 * Draws a grid of quote fields as two DrawingVisual layers: a TitleSeries at index 0 and a
 * ValueSeries at index 1, which every replot and the tooltip lookup address by position. Callers
 * assign ColumnCount and Items, and the board sizes its own Height from the resulting row count.
 * Update or UpdateWithoutUnderline then turns a field-to-raw-value cache into display text, colour
 * keys and underline flags on the matching items before redrawing both layers. Between BeginEdit
 * and EndEdit all redraws are skipped, and EndEdit redraws once. List-setting events and theme
 * changes recolour or redraw only while the board is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Config;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Microsoft.Expression.Drawing.Core;
using QuoteFields = Weldalio.Core.QuoteFields;
using Markets = Weldalio.DataModel.Business.Markets;


namespace Weldalio.Plugins
{
    internal class DrawingBoard : Panel, INewThemeColorChangedInterface, IDrawingBoardSettable
    {
        #region 初始化

        public List<System.Windows.Media.DrawingVisual> _series { get; set; } = new List<System.Windows.Media.DrawingVisual>();
        /// <summary>
        /// Passed unchanged to both series on each replot; it stays NaN until a caller sets it.
        /// </summary>
        public double ItemWidth { get; set; } = double.NaN;
        /// <summary>
        /// 每条目高度
        /// </summary>
        public double ItemHeight = 19;


        public DrawingBoard()
        {
            // Set on the panel so the text drawn in it uses display-mode metrics and aliased
            // glyphs.
            TextOptions.SetTextFormattingMode(this, TextFormattingMode.Display);
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Aliased);
            // The add order fixes the indices that ReplotTitle, ReplotValue, GetVisualChild and
            // the tooltip handler rely on: title layer first, value layer second.
            AddSeries(new TitleSeries());
            AddSeries(new ValueSeries());
            Weldalio.Sdk.AggregatorInstance.EventAggregator.Subscribe<ListSettingEvent>(ListConfigChanged);

            this.MouseMove += DrawingBoard_MouseMove;
        }

        private void DrawingBoard_MouseMove(object sender, MouseEventArgs e)
        {
            // The tooltip is created on the first mouse move and then reused; it is placed at the
            // mouse pointer.
            if (this._toolTip == null)
            {
                this._toolTip = new ToolTip();
                this.ToolTip = this._toolTip;
                this._toolTip.Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse;
            }

            string content = null;
            // Only the value layer supplies tooltip text, looked up from the pointer position
            // relative to this panel.
            if (_series[1] is ValueSeries valueSeries)
            {
                var p = e.GetPosition(this);
                content = valueSeries.ToolTipsContent(p);
            }

            this._toolTip.Content = content;
            // The tooltip is hidden rather than removed, so null or empty content shows nothing
            // while the pointer is away from a value with a tooltip.
            this._toolTip.Visibility = string.IsNullOrEmpty(content) ? Visibility.Hidden : Visibility.Visible;
        }

        private void ListConfigChanged(ListSettingEvent argEvent)
        {
            // Recomputes the colour key of every white-listed field from that item's current
            // display text, wrapped in a one-entry cache, then redraws only the value layer;
            // titles are not redrawn.
            if (IsVisible && _Items != null)
            {
                foreach (var drawingBoardItem in _Items)
                {
                    if (ListSettingControl.IsListSettingFieldWhiteList(drawingBoardItem.field))
                    {
                        var dic = new Dictionary<Field, object>() { { drawingBoardItem.field, drawingBoardItem.value } };
                        drawingBoardItem.brush = FieldColorKeyCoverter.Convert(_security, drawingBoardItem.field, dic, drawingBoardItem.forgroudKey);
                    }
                }
                ReplotValue();
            }
        }

        /// <summary>
        /// Registers the visual as both a visual and a logical child so it is rendered as part of
        /// this panel, then appends it to _series.
        /// </summary>
        private void AddSeries(DrawingVisual visual)
        {
            this.AddVisualChild(visual);
            this.AddLogicalChild(visual);
            _series.Add(visual);
        }

        /// <summary>
        /// Fixed at two to match the two visuals the constructor adds; GetVisualChild returns null
        /// for any index outside 0 to 1.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 2; }
        }

        protected override System.Windows.Media.Visual GetVisualChild(int index)
        {
            if (index < 0 || index >= 2)
            { return null; }

            return _series[index];
        }
        #endregion 初始化

        /// <summary>
        /// Starts a batch: ReplotTitle and ReplotValue return early until EndEdit, so several
        /// property changes cost one redraw.
        /// </summary>
        public void BeginEdit()
        {
            _IsEditStat = true;
        }
        public void EndEdit()
        {
            // Both layers are redrawn once, and only if BeginEdit was called first; a bare EndEdit
            // does nothing.
            if (_IsEditStat)
            {
                _IsEditStat = false;
                ReplotAll();
            }
        }

        public void ReplotAll() { ReplotTitle(); ReplotValue(); }

        public void ReplotTitle()
        {
            // Both layers receive the same items, column count and cell size, which keeps titles
            // and values aligned cell for cell.
            if (_IsEditStat) return;
            (_series[0] as TitleSeries).Replot(_Items, ColumnCount, ItemWidth, ItemHeight, DrawingBoardFontKeys);
        }
        public void ReplotValue()
        {
            if (_IsEditStat) return;
            (_series[1] as ValueSeries).Replot(_Items, ColumnCount, ItemWidth, ItemHeight, DrawingBoardFontKeys);
        }
        #region 属性
        public int ColumnCount { get; set; }

        List<DrawingBoardItem> _Items;
        private bool _IsEditStat;//编辑状态，暂时停止重绘
        /// <summary>
        /// Stays BadSecurity until an update supplies a security; ListConfigChanged converts
        /// colours against whichever security was passed in last.
        /// </summary>
        private Security _security = Security.BadSecurity;
        private ToolTip _toolTip;
        #region 涨跌停价格字段
        /// <summary>
        /// Requested from the data center in Update to obtain the live upper and lower limit
        /// prices.
        /// </summary>
        readonly List<QuoteField> ListFields = new List<QuoteField>
        {

            QuoteFields.upperlim,
            QuoteFields.lowerlim
        };
        /// <summary>
        /// Last font size resolved from the theme. It starts at 0, so the first font key with a
        /// non-zero size recomputes ItemHeight.
        /// </summary>
        double DrawingBoardFointSize;
        #endregion



        public System.Collections.Generic.List<DrawingBoardItem> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                // Height is recomputed before the title layer is redrawn; values are not redrawn
                // here and appear on the next Update or ReplotValue.
                RecalcHeight();
                if (!_IsEditStat)
                    ReplotTitle();
            }
        }
        public void RecalcHeight()
        {

            // Row count is the ceiling of item count over column count. For example, 7 items in 3
            // columns give 2 full rows plus 1 for the remainder, so Height is 3 × 19 = 57 at the
            // default ItemHeight. With no columns or no items, Height is left unchanged.
            if (this.ColumnCount > 0 && _Items != null)
            {
                int rowCount = _Items.Count / this.ColumnCount;
                if (_Items.Count % this.ColumnCount > 0)
                    rowCount++;
                this.Height = rowCount * this.ItemHeight;
            }
        }


        private string _DrawingBoardFontKeys = "FontSize.Normal";
        public string DrawingBoardFontKeys
        {
            get { return _DrawingBoardFontKeys; }
            set
            {
                _DrawingBoardFontKeys = value;
                // Looks up the point size for the key from the theme; if the size is unchanged,
                // remeasuring is skipped.
                var size = UI.Theme.Fonts[_DrawingBoardFontKeys];
                if (size != this.DrawingBoardFointSize)
                {
                    DrawingBoardFointSize = size;
                    var sizeText = UI.Theme.Fonts.MakeFormattedText("国国", Brushes.White, DrawingBoardFointSize);
                    // Row height is the sample text's measured height rounded up, so 16.3 becomes
                    // 17, and the board height follows; nothing is redrawn here.
                    this.ItemHeight = (int)Math.Ceiling(sizeText.Height);
                    this.RecalcHeight();
                }
            }
        }

        /// <summary>
        /// 默认左边距,右边自动分配
        /// </summary>
        public int DefaultSpacing { get; set; }
        #endregion


        /// <summary>
        /// 更新但不下划虚线
        /// </summary>
        /// <param name="security"></param>
        /// <param name="cache"></param>
        public void UpdateWithoutUnderline(Security security, Dictionary<Field, object> cache)
        {
            // Without Items there is nothing to match cache entries against, so the call only logs
            // and returns.
            if (_Items == null)
            {
                Logger.Info("相应的配置：pissed");
                return;
            }
            _security = security;

            foreach (var ca in cache)
            {
                // Only the first item whose field equals the cache key is updated. Items whose
                // field is absent from the cache keep their previous text, colour and underline.
                var item = _Items.FirstOrDefault(it => it.field.Equals(ca.Key));
                if (item != null)
                {
                    // Empty converted text is stored as is here, whereas Update shows "--" in its
                    // place.
                    item.value = FieldTextConverter.Convert(security, item.field, ca.Value, item.fieldValueFormat, cache);
                    item.brush = FieldColorKeyCoverter.Convert(security, item.field, cache, item.forgroudKey);
                    // The underline is cleared in every case, so any limit-price marking from an
                    // earlier Update is removed.
                    item.isUnderline = false;
                }
            }
            ReplotTitle();
            ReplotValue();
        }

        public async Task Update(Security security, Dictionary<Field, object> cache, Dictionary<Field, string> toolTips = null)
        {
 
            if (_Items == null)
            {
                Logger.Info("相应的配置：pissed");
                return;
            }
            _security = security;
            // Both limits stay 0.0 for markets outside the list below, or when the reply lacks
            // this security; the limit check then runs against these zeros.
            var upperLimitPrice = 0.0;
            var lowerLimitPrice = 0.0;

            //实时获取涨跌停价格
            if (security.Market.IsOneOf(Markets.ShanghaiStockA,
                Markets.ShenzhenStockA, Markets.ShanghaiRisk, Markets.StockOff,
                Markets.QuitArrange))
            {
                // The real-time request for this one security's two limit fields is awaited before
                // any item is touched, so all item changes and redraws happen after the reply.
                var data = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security>() { security },
                     ListFields, "",
                      null);
                var realtimeData = new RealtimeReplyDataWithCache(data, ListFields);

                if (realtimeData.Data.ContainsKey(security))
                {
                    var dic = realtimeData.Data[security];
                    upperLimitPrice = dic.get_value(QuoteFields.upperlim);
                    lowerLimitPrice = dic.get_value(QuoteFields.lowerlim);
                }
            }



            foreach (var ca in cache)
            {
                var item = _Items.FirstOrDefault(it => it.field.Equals(ca.Key));
                if (item != null)
                {
                    // A supplied tooltip replaces the item's previous one; without an entry in
                    // toolTips, the old tooltip is kept.
                    if (toolTips != null && toolTips.ContainsKey(item.field))
                        item.tooltips = toolTips[item.field];

                    var value = FieldTextConverter.Convert(security, item.field, ca.Value, item.fieldValueFormat, cache);
                    // Null or empty converted text is shown as "--".
                    item.value = string.IsNullOrEmpty(value) ? "--" : value;
                    item.brush = FieldColorKeyCoverter.Convert(security, item.field, cache, item.forgroudKey);
                    // 价格显示
                    // 当前,开盘,最高,最低,涨停,跌停价格到达涨停或跌停时下划虚线

                    if (item.field.Equals(QuoteFields.latest) ||
                       item.field.Equals(QuoteFields.high) ||
                       item.field.Equals(QuoteFields.open) ||
                       item.field.Equals(QuoteFields.low) ||
                       item.field.Equals(QuoteFields.upperlim) ||
                       item.field.Equals(QuoteFields.lowerlim)

                       )
                    {
                        //解析显示的价格
                        if (double.TryParse(item.value, out double shownPrice))
                        {

                            // A price field is underlined only when its displayed text parses as a
                            // number and the helper judges it to be at a limit; text that does not
                            // parse, such as "--", clears the underline.
                            if (Helpers.IsLimitUpOrLimitDown(shownPrice, upperLimitPrice, lowerLimitPrice))
                            {
                                //涨跌停时下划虚线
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
                        // Fields other than the six price fields never carry an underline.
                        item.isUnderline = false;
                    }
                }
            }
            ReplotTitle();
            ReplotValue();
        }

        #region 主题色切换
        public void HandleThemeColorChanged()
        {
            // While the board is hidden, a theme change causes no redraw, and the old colours
            // remain until a later replot.
            if (IsVisible)
            {
                this.ReplotAll();
            }
        }
        #endregion
    }

    /// <summary>
    /// One cell of the board: the field it shows, its title and formatted value text, a colour key
    /// in brush, the underline flag, and the colour and format settings used when converting raw
    /// values.
    /// </summary>
    public class DrawingBoardItem
    {
        public Field field { get; set; }
        public string Title { get; set; }
        public string value { get; set; }

        public string brush { get; set; }
        public bool isUnderline { get; set; }

        /// <summary>
        /// Passed to FieldColorKeyCoverter together with the value cache to derive brush.
        /// </summary>
        public Weldalio.Sdk.ModuleModel.FieldValueColor forgroudKey { get; set; }
        public Weldalio.Sdk.ModuleModel.FieldValueFormat fieldValueFormat { get; set; }

        public string tooltips { get; set; }
    }

}
