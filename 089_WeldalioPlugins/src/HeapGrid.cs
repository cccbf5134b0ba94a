/*
 * Shows a security's configured quote and data-API fields as a grid of titled cells on a
 * DrawingBoard, and also defines a docked name/value panel. Setting KeyStaticsItems turns each
 * item into a QuoteField and a board item, and restarts the feed when the control is loaded.
 * StartDataFeed first requests every field once: realtime and data-API values are fetched in
 * parallel, merged, and drawn on the UI thread. It then subscribes to pushes and registers a
 * global timer that re-polls fields the push service cannot send. When IsDataFromSuperTradeCache
 * is set, requests and subscriptions are replaced by cache lookups keyed on CurTime. Responses
 * that arrive after Security has changed are dropped.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.Core.Data;
using Weldalio.Core.DataModel;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Biz.Request;
using Weldalio.Sdk.DataApi;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.Util;
using Weldalio.Table;
using Weldalio.Widgets;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ITimerCallBackSettable = Weldalio.Core.ITimerCallBackSettable;

namespace Weldalio.Plugins
{
    /// <summary>
    /// 字段表格
    /// </summary>
    public class HeapGrid : Widget, ISecuritySettable, IKeyStaticsItemListSettable, UI.INewThemeColorChangedInterface, ITradeInterface, IBoardHeight, ITimerCallBackSettable
    {
        /// <summary>
        /// Counts finished DoRequest calls. Its parity decides whether a timer-driven call also
        /// fetches data-API fields.
        /// </summary>
        private long RequestConts { get; set; } = 0;
        private readonly NewWatchMTPlugin _plugin;
        private ICollection<KeyStaticsItem> _keyStaticsItems;
        #region 动态字段回调数据并绘制
        private List<QuoteField> FieldList { get; set; }
        public ICollection<KeyStaticsItem> KeyStaticsItems
        {
            get { return _keyStaticsItems; }
            set
            {
                _keyStaticsItems = value;
                ReSetChildren();
            }
        }
        private int DisplayLines = 0;
        public void SetDisplayLines(int lineCount)
        {
            DisplayLines = lineCount;
            ReSetChildren();
        }

        /// <summary>
        /// Rebuilds FieldList and the board items from KeyStaticsItems. FieldList is cleared first,
        /// so when the items are null every later request, push and timer path returns early.
        /// </summary>
        private void ReSetChildren()
        {
            FieldList = null;
            List<KeyStaticsItem> keys = this.KeyStaticsItems?.ToList();
            if (keys == null) return;
            List<QuoteField> fields = new List<QuoteField>();
            List<DrawingBoardItem> DrawingBoardItems = new List<DrawingBoardItem>();
            foreach (var key in keys)
            {
                // A non-numeric Id falls back to field id 0 instead of skipping the item.
                if (!uint.TryParse(key.Id, out var fieldId))
                {
                    fieldId = 0;
                }

                // When Type is neither DataApi nor QuoteField nor empty, field stays null, and the
                // item is left out of the board and of FieldList.
                QuoteField field = null;
                if (key.Type == KeyStaticsDataType.DataApi)
                {
                    field = DataModelConstants.GetDataApiField(fieldId, key.IndexId);
                }
                else if (key.Type == KeyStaticsDataType.QuoteField || string.IsNullOrEmpty(key.Type))
                {
                    field = new QuoteField(fieldId, "", FieldDataType.String, TradeClass.None);
                }

                if (field == null)
                    continue;

                DrawingBoardItem DrawingBoardItem = new DrawingBoardItem { @field = field, Title = key.Name, forgroudKey = key.FieldColor, fieldValueFormat = key.FieldFormat };
                DrawingBoardItems.Add(DrawingBoardItem);
                fields.Add(field);
                // Caps the items at DisplayLines rows of the current ColumnCount. For example, 3
                // lines at 2 columns stop the loop after the sixth added item. A DisplayLines of 0
                // keeps every item.
                if (this.DisplayLines > 0 && DrawingBoardItems.Count >= this.DisplayLines * this.drawingBoard.ColumnCount)
                {
                    break;
                }
            }

            FieldList = fields;
            drawingBoard.Items = DrawingBoardItems;
            // Before the control is loaded the new fields are only stored, and StartDataFeed picks
            // them up later.
            if (this.IsLoaded)
                RestartDataFeed();
        }
        #endregion
        public double DefaultMinItemWidth { get; set; } = 180;
        public double ItemMaxWidth { get; set; } = 200;
        /// <summary>
        /// Starts with two columns and spacing 8. MainGrid_SizeChanged recomputes both the column
        /// count and the item width from the actual width.
        /// </summary>
        private DrawingBoard drawingBoard { get; set; } = new DrawingBoard { Margin = new Thickness(4, 0, 4, 0), ColumnCount = 2, DefaultSpacing = 8 };
        private Security _security = Security.BadSecurity;
        private readonly List<DataPushJob> push_jobs = new List<DataPushJob>();
        public HeapGrid(NewWatchMTPlugin plugin)
        {
            _plugin = plugin;
            this.Child = drawingBoard;
            drawingBoard.SizeChanged += MainGrid_SizeChanged;
        }

        /// <summary>
        /// Derives the column count from the width divided by DefaultMinItemWidth, with a floor of
        /// two. For example, width 200 gives round(1.11) = 1, which is raised to 2.
        /// </summary>
        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            e.Handled = true;
            var width = e.NewSize.Width;
            var column = Math.Max(2, (int)Math.Round(width / DefaultMinItemWidth));
            var columnShow = Math.Max(1, column);

            // BeginEdit and EndEdit wrap the width, font and column changes so they are applied
            // together.
            drawingBoard.BeginEdit();
            // Spacing and the divisor both use the new column count. For example, width 500,
            // spacing 8 and a new count of 3 give (500 - 16) / 3 ≈ 161.3.
            drawingBoard.ItemWidth = (width - (columnShow - 1) * drawingBoard.DefaultSpacing) / Math.Max(1, column);
            drawingBoard.DrawingBoardFontKeys = "FontSize.Normal";
            //列数改变了
            if (drawingBoard.ColumnCount != columnShow)
            {
                drawingBoard.ColumnCount = columnShow;
                //动态改变ItemsSource的引用 使其重新布局
                if (drawingBoard.Items != null)
                {
                    drawingBoard.Items = drawingBoard.Items;
                }
            }
            drawingBoard.EndEdit();
        }

        /// <summary>
        /// Runs only when loaded. The initial request is awaited before the subscription, so pushes
        /// arrive after the first full snapshot has been requested.
        /// </summary>
        public override async void StartDataFeed()
        {
            if (this.IsLoaded)
            {
                drawingBoard.DrawingBoardFontKeys = "FontSize.Normal";
                await do_request();
                do_subscription();
            }
        }
        /// <summary>
        /// Undoes what do_subscription sets up: the timer registration and every active push job.
        /// </summary>
        public override void StopDataFeed()
        {
            GlobalTimers.Instance.UnRegistry(this);
            push_jobs?.Stop();
            push_jobs?.Clear();
        }
        public override void MarketChanged(string market)
        {
            if (!Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                RestartDataFeed();
            }
        }
        /// <summary>
        /// Null, bad and unchanged values are ignored, so the last valid security is kept. Setting
        /// it does not restart the feed by itself.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                if (!Security.IsNullOrBad(value) && value != _security)
                {
                    _security = value;
                }
            }
        }
        public override bool isLogicSealMember { get; set; }
        #region 数据请求

        /// <summary>
        ///home页 ~ 数据配置变动调用，用此变动更新页面绑定字段，重新请求页面数据，重新订阅更新部分
        /// </summary>
        /// <param name="fields"></param>
        public void UpdateFileds(ICollection<KeyStaticsItem> fields)
        {
            KeyStaticsItems = fields;
        }
        /// <summary>
        /// Builds the request list from a copy of FieldList, so the fields added here never reach
        /// FieldList itself.
        /// </summary>
        private async Task do_request()
        {
            Security security = Security;
            if (Security.IsNullOrBad(security)) return;

            List<QuoteField> fields = this.FieldList?.ToList();
            if (fields == null) return;

            // prev_close is always requested, even when it is not displayed. Convertible-bond
            // securities also get ZGZF.
            if (fields.Find(p => p == QuoteFields.prev_close) == null)
                fields.Add(QuoteFields.prev_close);
            if (SecurityToBlock.instance.IsAnyKZZSecurity(security))
            {
                if (fields.Find(p => p == QuoteFields.ZGZF) == null)
                    fields.Add(QuoteFields.ZGZF);
            }

            // In cache mode the values come from TrendDetailsDataCache and no network request is
            // made.
            if (IsDataFromSuperTradeCache)
            {
                UpdateDataBySuperTradeCurTime();
                return;
            }
            // DataApiField items go to the data-API request and the rest go to the realtime
            // request.
            var list_quotefields = fields.Where(it => !(it is DataApiField)).ToList();
            var list_fuyaofields = fields.OfType<DataApiField>().ToList();
            await DoRequest(list_quotefields, list_fuyaofields);

        }
        private DateTime _CurTime;
        public bool IsDataFromSuperTradeCache { get; set; }
        /// <summary>
        /// Assigning CurTime immediately redraws from the cache, but only while
        /// IsDataFromSuperTradeCache is true.
        /// </summary>
        public DateTime CurTime
        {
            get
            {
                return _CurTime;
            }
            set
            {
                _CurTime = value;
                UpdateDataBySuperTradeCurTime();
            }
        }
        private void UpdateDataBySuperTradeCurTime()
        {
            if (!IsDataFromSuperTradeCache)
            {
                return;
            }

            List<QuoteField> fields = this.FieldList?.ToList();
            if (fields == null) return;

            Dictionary<Field, object> data = TrendDetailsDataCache.instance.GetDataItem(Security, CurTime, fields).ConvertToObjectDic();
            // Fills any field missing from the cache result with a null entry, so each displayed
            // field gets a key in the update.
            foreach (var field in fields)
            {
                if (!data.ContainsKey(field))
                {
                    data[field] = default;
                }
            }
            UpdateDataWithoutUnderline(data);
        }
        /// <summary>
        /// 绘制均表 
        /// </summary>
        /// <param name="data"></param>
        private void UpdateDataWithoutUnderline(Dictionary<Field, object> data)
        {
            drawingBoard.UpdateWithoutUnderline(Security, data);
        }

        /// <summary>
        /// Both requests run at the same time. The result array keeps the order realtime first,
        /// then data API, so MergeDataResponse lets data-API values overwrite realtime ones for the
        /// same key.
        /// </summary>
        private async Task DoRequest(ICollection<QuoteField> quoteFields, ICollection<DataApiField> telsatixFields, bool isPushed = false)
        {
            Security reqSecurity = Security;
            if (Security.IsNullOrBad(reqSecurity)) return;

            var realtimeTask = RequestRealTimeV2(reqSecurity, quoteFields);
            var dataApiTask = DoRequestDataApiFields(reqSecurity, telsatixFields, isPushed);

            Dictionary<Field, object>[] dicResults = await Task.WhenAll(new List<Task<Dictionary<Field, object>>> { realtimeTask, dataApiTask });
            // If Security changed while awaiting, the result belongs to the old security and is
            // discarded, and RequestConts is not incremented.
            var isChanged = reqSecurity != this.Security;
            if (isChanged) return;

            var cache = MergeDataResponse(dicResults);
            // The board is updated through the dispatcher because the awaits may resume off the UI
            // thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(async () => await Done_UI(cache)));
            RequestConts++;
        }

        /// <summary>
        /// On timer calls the data-API fetch runs only when RequestConts is even. Since each
        /// finished request increments the counter, starting from 0 the ticks alternate between
        /// fetching and returning an empty dictionary.
        /// </summary>
        private async Task<Dictionary<Field, object>> DoRequestDataApiFields(Security security, ICollection<DataApiField> fields, bool isPushed = false)
        {
            if (isPushed && RequestConts % 2 != 0)
            {
                return new();
            }
            return await DataApiFieldHelper.RequestDataApiFields(security, fields, "b2b-yhb-fieldgrid");
        }

        /// <summary>
        /// Later dictionaries win on duplicate keys, and null results are skipped.
        /// </summary>
        private static Dictionary<Field, object> MergeDataResponse(ICollection<Dictionary<Field, object>> dics)
        {
            var combined = new Dictionary<Field, object>();
            foreach (var dic in dics)
            {
                if (dic == null) continue;
                foreach (var kvp in dic)
                {
                    combined[kvp.Key] = kvp.Value;
                }
            }
            return combined;
        }

        private async Task<Dictionary<Field, object>> RequestRealTimeV2(Security security, ICollection<QuoteField> fields)
        {
            // An empty field list returns an empty dictionary without sending a request.
            if (Security.IsNullOrBad(security) || !fields.Any()) return new();

            RealtimeReplyDataWithCache rep = new(
                await Weldalio.Sdk.NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { security }, fields), fields);
            if (rep.Data.ContainsKey(security))
            {
                var data = rep.Data[security];
                ReplydataSpecialDeal(rep.Data[security]);
                return data;
            }
            // When the reply has no entry for the security, every requested field is mapped to
            // null.
            var fieldToValue = new Dictionary<Field, object>();
            foreach (var field in fields)
            {
                fieldToValue[field] = default;
            }
            return fieldToValue;
        }

        /// <summary>
        /// 数据需要特殊处理
        /// </summary>
        /// <param name="FieldToValue"></param>
        private void ReplydataSpecialDeal(Dictionary<Field, object> FieldToValue)
        {
            if (FieldToValue == null || FieldToValue.Count < 1) return;
            //不支持的单品处理
            if (RequestParam.PageNotSupportFields.ContainsKey(FutureHelper.GetPageNameBySecury(_security)))
            {
                foreach (var field in RequestParam.PageNotSupportFields[FutureHelper.GetPageNameBySecury(_security)])
                {
                    FieldToValue[field] = double.NaN;
                }
            }
        }

        private async Task Done_UI(Dictionary<Field, object> cache, Dictionary<Field, string> toolTips = null)
        {
            await drawingBoard.Update(Security, cache, toolTips);
        }

        #endregion
        #region 订阅/推送
        /// <summary>
        /// Stops and clears the previous push jobs before subscribing again, so each security has
        /// only one set of subscriptions. Nothing is subscribed while hidden or in cache mode.
        /// </summary>
        private async Task do_subscription()
        {
            if (IsDataFromSuperTradeCache)
            {
                return;
            }

            push_jobs?.Stop();
            push_jobs?.Clear();

            List<QuoteField> fields = this.FieldList?.ToList();
            if (fields == null) return;

            if (IsVisible)
            {
                // industry is fetched once through its own request and removed from the list, so
                // it is neither pushed nor polled.
                if (fields.Contains(QuoteFields.industry))
                {
                    await RequestIndusty();
                    fields.Remove(QuoteFields.industry);
                }
                //添加定时器
                GlobalTimers.Instance.Registry(this, 5);
                //不支持推送单品的就自己请求
                fields = fields.Where(f => !RequestParam.UnSupportPushFields.Contains(f)).ToList();
                //订阅推送
                IEnumerable<DataPushJob> joblist = Weldalio.Sdk.NewProtocol.DataCenter.SubscribeRealtimeV2(new List<Security> { _security }, fields);
                foreach (var job in joblist)
                {
                    job.Pushed += on_pushed;
                }
                push_jobs.AddRange(joblist);
            }
        }
        #region 不支持推送字段自己请求
        /// <summary>
        /// Called by GlobalTimers after do_subscription registers it with interval 5. It polls the
        /// fields excluded from push and the data-API fields, passing isPushed = true so the
        /// data-API half follows the parity rule.
        /// </summary>
        public void TimerElapedCallBack()
        {
            List<QuoteField> fields = this.FieldList?.ToList();
            if (fields == null) return;

            var unsupportedFields = fields.Where(f => RequestParam.UnSupportPushFields.Contains(f)).ToList();
            var telsatixFields = fields.OfType<DataApiField>().ToList();
            DoRequest(unsupportedFields, telsatixFields, true);
        }
        #endregion
        /// <summary>
        /// 请求所属行业
        /// </summary>
        /// <returns></returns>
        private async Task RequestIndusty()
        {
            var requestSecurity = _security;
            var rep = new RealtimeReplyData(await Sdk.NewProtocol.DataCenter.RequestBelongIndustryNameV2(new[] { _security }));
            var isChanged = requestSecurity != _security;
            if (isChanged)
            {
                return;
            }
            var industry = "";
            Dictionary<Field, string> toolTips = null;
            if (rep.data.ContainsKey(_security))
            {
                var data = rep.data[_security];
                if (data.ContainsKey(QuoteFields.industry))
                {
                    industry = data[QuoteFields.industry] as string;
                }
            }
            if (string.IsNullOrEmpty(industry))
            {
                industry = "--";
            }
            else
            {
                // A value with three or more comma-separated parts keeps only the second part. For
                // example, "a,b,c" becomes "b".
                var parts = industry.Split(',');
                if (parts.Length >= 3)
                {
                    industry = parts[1];
                }
                // Names longer than four characters are cut to four plus "...", and the full name
                // is passed as the cell's tooltip. For example, "Banking Services" shows as
                // "Bank...".
                if (industry.Length > 4)
                {
                    toolTips = new Dictionary<Field, string>();
                    toolTips.Add(QuoteFields.industry, industry);
                    industry = industry.Substring(0, 4) + "...";
                }
            }
            var data1 = new Dictionary<Field, object> { { QuoteFields.industry, industry } };
            this.Dispatcher.Invoke(new Action(async () =>
            {
                ReplydataSpecialDeal(data1);
                await Done_UI(data1, toolTips);
            }));
        }

        /// <summary>
        /// Ignores pushes whose changed data does not include the current security. It then
        /// converts the response for FieldList plus ZGZF for convertible bonds, and draws on the UI
        /// thread.
        /// </summary>
        private void on_pushed(DataPushJob push_job, DataResponse rsp_v2)
        {
            var rsp2 = rsp_v2 as DataResponseV2;
            if (!rsp2.AsPushChanged().ContainsKey(Security))
            {
                return;
            }

            List<QuoteField> fields = this.FieldList?.ToList();
            if (fields == null) return;

            if (SecurityToBlock.instance.IsAnyKZZSecurity(Security))
            {
                if (fields.Find(p => p == QuoteFields.ZGZF) == null)
                    fields.Add(QuoteFields.ZGZF);
            }

            // 做结果转换
            var result_data = new GenericSubscribePushData(rsp2, fields);
            var datalist = result_data.find_data_by_security(_security);

            if (datalist == null)
            {
                return;
            }
            base.Dispatcher.Invoke(new Action(async () =>
            {
                ReplydataSpecialDeal(datalist);
                await Done_UI(datalist);
            }));
        }
        #endregion
        public void HandleThemeColorChanged()
        {
            drawingBoard.ReplotAll();//重绘
        }

        /// <summary>
        /// Rows are the item count divided by ColumnCount, rounded up. For example, 5 items in 2
        /// columns give 3 rows times ItemHeight. Without items it falls back to ActualHeight.
        /// </summary>
        public double GetBoardHeight()
        {
            if (drawingBoard.Items == null)
                return this.ActualHeight;
            double Height = (double)Math.Ceiling((double)drawingBoard.Items.Count / (double)drawingBoard.ColumnCount) * drawingBoard.ItemHeight;

            return Height;
        }
    }

    /// <summary>
    /// Shows a field name docked left and its value docked right. LastChildFill is false, so the
    /// value keeps its own width at the right edge instead of filling the rest.
    /// </summary>
    public class FieldGridPanel : DockPanel, IFieldSettable
    {
        readonly TextBlock field_name_label = new()
        {
            TextAlignment = TextAlignment.Left
        };

        readonly TextBlock tb_value = new()
        {
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            TextAlignment = TextAlignment.Right
        };

        public FieldGridPanel()
        {
            LastChildFill = false;

            this.AddChild(field_name_label, Dock.Left);
            this.AddChild(tb_value, Dock.Right);
        }

        Field _field = QuoteFields.zero;
        public Field field
        {
            get => _field;
            // The label text and the padding and alignment of both text blocks are set only when a
            // different field is assigned.
            set
            {
                if (_field != value)
                {
                    _field = value;
                    var fieldDisplayName = _field.GetFieldDisplayName();
                    field_name_label.Text = Languages.GetCurrentLanguageText(fieldDisplayName, true);
                    field_name_label.VerticalAlignment = VerticalAlignment.Center;
                    field_name_label.Padding = new Thickness(4, 0, 2, 0);
                    field_name_label.SetForegroundKey("Brush.C2");
                    tb_value.VerticalAlignment = VerticalAlignment.Center;
                    tb_value.Padding = new Thickness(2, 0, 4, 0);
                }
            }
        }

        /// <summary>
        /// Relies on the constructor's child order: Children[0] is the name label and Children[1]
        /// is the value. An empty brush key falls back to "Brush.C2".
        /// </summary>
        public void UpDateValue(string value, string brush)
        {
            var fieldDisplayName = this.field.GetFieldDisplayName();
            (this.Children[0] as TextBlock).Text = FieldTextConverter.Convert(FieldDataType.None, fieldDisplayName, this.field);
            (this.Children[1] as TextBlock).Text = value;
            if (string.IsNullOrEmpty(brush))
            {
                brush = "Brush.C2";
            }
            (this.Children[1] as TextBlock).SetForegroundKey(brush);
        }
    }
}
