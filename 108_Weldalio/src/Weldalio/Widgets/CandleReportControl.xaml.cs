/*
 * Shows the candle (K-line) history of one security as a paged table whose rows can be spread
 * across several side-by-side grids. A period change in the combo box clears and refills the cache
 * held by _candleDataHandler. ResetDic then builds the column styles, RefreshMutipleCount picks
 * how many grids fit, RefreshDataGridList creates and sizes them, and RefreshData hands a page to
 * RefreshDataGridAsync, which slices the cache and formats each row. Paging state lives in
 * _firstCandleDataDateTime and _lastCandleDataDateTime, and the page size is _curRowCount times
 * _mutipleCount. Arrow keys, the mouse wheel and Page Up/Down move the selection across grids and
 * turn pages, and the context menu and export button receive the security, period and time range
 * of the current page.
 */
using Weldalio.Api.Quotes;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.DataVisualization.Component;
using Weldalio.DataVisualization.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Tip;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using Weldalio.UI.Theming;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Weldalio.Widgets
{
    /// <summary>
    /// K线报表
    /// </summary>
    public partial class CandleReportControl : UserControl, ICandleDataSettable
    {
        #region 声明变量
        /// <summary>
        /// Rows per grid come from this in RefreshDataGridList as floor(height / 25 - 1), where the
        /// minus one leaves room for the header row; a 540-pixel grid gives floor(20.6) = 20 rows.
        /// </summary>
        private const double ROW_HEIGHT = 25;//表格中内容DataGridRow的行高
        /// <summary>
        /// Only RefreshDataGridList with sizeChanged set assigns this, so it stays 0 until the
        /// first SizeChanged; after that it is at least 1 and is shared by every grid.
        /// </summary>
        private int _curRowCount = 0;//界面单栏最多显示的RowCount
        /// <summary>
        /// Fallback width in ResetDic for a field that has no entry in the period's column width
        /// table.
        /// </summary>
        private const int MIN_COLUMN_WIDTH = 90;//除title列外的列的最小宽度
        /// <summary>
        /// Used as the right margin of every visible grid but the last, and in the width formula
        /// (ActualWidth - (count - 1) * 50) / count.
        /// </summary>
        private const double MUTIPLE_WIDTH = 50;//2单栏及以上时单栏内最右侧列到下一栏最左侧列的距离
        #endregion
        #region 属性相关
        /// <summary>
        /// 生成表格报价表的mode
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                // The field starts as Security.BadSecurity rather than null, so Equals can be
                // called on it; a change is passed on to the handler so its later requests use the
                // same security.
                if (!_security.Equals(value))
                {
                    _security = value;
                    _candleDataHandler.curSecurity = value;
                }
            }
        }

        /// <summary>
        /// 生成表格报价表的标题
        /// </summary>
        public string SecurityName { get; set; }

        /// <summary>
        /// K线周期
        /// </summary>
        public Period KLinePeriod { get; set; }

        /// <summary>
        /// 首个K线（belongsto）
        /// </summary>
        public DateTime FirstKLine
        {
            get { return _firstKLine; }
            set
            {
                // Setting the first K line also moves the page start, so the next RefreshData with
                // TurnPage.None begins its page at this time.
                _firstKLine = value;
                _firstCandleDataDateTime = value;
            }
        }

        /// <summary>
        /// 最后一个K线（belongsto）
        /// </summary>
        public DateTime LastKLine { get; set; } = DateTime.MinValue;

        /// <summary>
        /// 复权类型
        /// </summary>
        public RightArgs RightOpt { get; set; } = null;

        /// <summary>
        /// 列表显示的请求字段
        /// </summary>
        List<QuoteField> _fields = new List<QuoteField>() { QuoteFields.full_code, QuoteFields.security_name };
        DateTime _firstCandleDataDateTime;//当前在界面第一行显示数据的时间
        DateTime _lastCandleDataDateTime;//当前在界面最后一行显示数据的时间
        /// <summary>
        /// True means automatic multi-grid layout; ColumnShowLabel toggles it, and false makes
        /// RefreshMutipleCount force a single grid.
        /// </summary>
        bool _isColumnShow = true;
        /// <summary>
        /// Holds copies of the periods with localized names; it is the combo box's ItemsSource and
        /// is cleared and refilled in place.
        /// </summary>
        List<Period> _sourceList = new List<Period>();
        /// <summary>
        /// Owns the candle cache that paging reads from; the security, period and adjustment type
        /// are pushed into it before requests.
        /// </summary>
        readonly CandleDataHandler _candleDataHandler = new CandleDataHandler();
        DateTime _firstKLine;
        /// <summary>
        /// Column styles keyed by header text; the sum of their widths is the width of one grid's
        /// column set, used for the grid count and the window's minimum width.
        /// </summary>
        Dictionary<string, EntiretyStyle> _entiretyStyleDic = new Dictionary<string, EntiretyStyle>();
        Dictionary<Field, CellDataStyle> _cellDataStyleDic = new Dictionary<Field, CellDataStyle>();
        /// <summary>
        /// Maps each displayed field to its column position; its keys are also the fields every row
        /// is padded with before display.
        /// </summary>
        Dictionary<Field, int> _fieldIndexDic = new Dictionary<Field, int>();

        readonly List<Control> MenuItemList = new List<Control>();//菜单项
        private readonly List<NewContributionDataGridWidget> _dataGridList = new List<NewContributionDataGridWidget>();//单栏报价表列表
        /// <summary>
        /// The grid holding the current selection, set by each grid's SelectionChanged handler;
        /// MoveUp and MoveDown do nothing while it is null.
        /// </summary>
        private NewContributionDataGridWidget _selectedGridWidget;
        int _mutipleCount = 1;//报价表界面的栏数。1代表没有分栏
        Security _security = Security.BadSecurity;
        #endregion
        #region 构造函数
        /// <summary>
        /// K线报价界面
        /// </summary>
        public CandleReportControl()
        {
            InitializeComponent();
            this.InitLayout();
            // The title is filled only after loading, because RequestSecurityName awaits a
            // realtime request.
            Loaded += CandleReportControl_Loaded;
            PreviewKeyDown += CandleReportControl_PreviewKeyDown;

            ModuleHost.CreateWidget(WidgetKeys.DataExport);
        }

        private async void CandleReportControl_Loaded(object sender, RoutedEventArgs e)
        {
            await RequestSecurityName();
        }

        /// <summary>
        /// 布局
        /// </summary>
        void InitLayout()
        {
            this.BackLabel.Content = new WeldalioIcon("DrawingGroup.Quit");
            this.BackLabel.ToolTip = Languages.GetCurrentLanguageText("返回", false, false);
            this.TitleTextBlock.SetFontSizeKey(FontKeys.Bigger);
            this.ExportButton.SetResourceReference(TextBlock.TextProperty, "Common.Export");
            this.KLineExportTipTextBlock.SetResourceReference(TextBlock.TextProperty, "Common.KLineExportTip");
            this.KLineExportTipTextBlock.SetFontSizeKey(FontKeys.Smaller);
            this.UpDownTextBlock.SetResourceReference(TextBlock.TextProperty, "Common.PageUpOrDown");
            this.UpDownTextBlock.SetFontSizeKey(FontKeys.Smaller);
            this.ColumnShowLabel.Content = new WeldalioIcon("DrawingGroup.Merge");
            this.ColumnShowLabel.ToolTip = Languages.GetCurrentLanguageText("单栏显示", false, false);
            InitMenuItems();
        }

        /// <summary>
        /// Returns early for a null or bad security. The realtime request is made only when no name
        /// was supplied, and the title is blanked if the reply lacks the security. Any failure is
        /// logged, not thrown, which matters since the caller is an async void Loaded handler.
        /// </summary>
        async Task RequestSecurityName()
        {
            try
            {
                if (Security.IsNullOrBad(Security))
                {
                    return;
                }
                if (string.IsNullOrEmpty(this.SecurityName))
                {
                    // Requests only the two fields in _fields, the full code and the security
                    // name.
                    var responses = await DataCenterExtension.RequestRealtimeV2(NewProtocol.DataCenter, Security, _fields, string.Empty);
                    RealtimeReplyData replyData = new RealtimeReplyData(responses);
                    // The reply is parsed into replyData before Reset is called on the responses.
                    responses.Reset();
                    if (!replyData.data.ContainsKey(Security))
                    {
                        TitleTextBlock.Text = "";
                        return;
                    }
                    this.SecurityName = replyData.data[Security][QuoteFields.security_name].ValueAsString();
                }
                this.TitleTextBlock.Text = Languages.GetCurrentLanguageText(this.SecurityName + " " + Security.Code.ToString() + " K线报表", false, false);
            }
            catch (Exception ex)
            {
                Logger.Error("K线报表获取security名称失败" + Environment.NewLine + ex.ToString(), true);
            }
        }
        private void MultyplePeriodComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPeriodComboBoxDataSource();
        }

        void LoadPeriodComboBoxDataSource()
        {
            var list = Sdk.Helpers.GetAllPeiods(true, true);
            SortSourceList(list);

            // Tick is hidden only when the Option25 setting is on and the security is valid and
            // not a China futures contract. Second periods are hidden for a valid security whose
            // market has no second periods. With a bad security neither is hidden.
            bool hideTick = Sdk.Helpers.GetSpecialConfig(Functions.Option25, false) && !Security.IsNullOrBad(_security) && !MarketTypeExtension.IsChinaFutures(_security.Market);
            bool hideSecond = !Security.IsNullOrBad(_security) && !MarketTypeExtension.IsHasSecondPeriodChinaFutures(_security.Market);
            list.RemoveAll(s => (s == Periods.tick && hideTick) || (hideSecond && s.IsSecond));

            _sourceList.Clear();
            foreach (var period in list)
            {
                _sourceList.Add(new Period(period.Id(), Languages.GetCurrentLanguageText(period.name)));
            }
            // Clearing ItemsSource first makes the combo box pick up the refilled list, because
            // assigning the same list instance again would not change the property.
            this.MultyplePeriodComboBox.ItemsSource = null;
            this.MultyplePeriodComboBox.ItemsSource = _sourceList;
            // Keeps the current period selected if it is still in the list, otherwise selects the
            // first entry; a changed selection raises MultyplePeriodComboBox_SelectionChanged,
            // which requests data once the control is loaded.
            int index = _sourceList.IndexOf(KLinePeriod);
            if (index > -1)
            {
                this.MultyplePeriodComboBox.SelectedIndex = index;
            }
            else if (_sourceList.Count > 0)
            {
                this.MultyplePeriodComboBox.SelectedIndex = 0;
            }
            else
            {
                Logger.Error($"{this.GetType()},K线报价表界面加载周期框数据源出错", true);
            }
        }

        /// <summary>
        /// Reorders the list in place. Ids of 16384 or more come first in ascending order, then all
        /// other periods in ascending order of a sort key: the id minus 5000 for ids from 12544 up,
        /// and the id itself below that. For ids 20000, 13000 and 9000 the keys are 20000, 8000 and
        /// 9000, giving the order 20000, 13000, 9000. Two periods with the same key keep only the
        /// later one.
        /// </summary>
        public void SortSourceList(List<Period> list)
        {
            SortedDictionary<int, Period> minuteDic = new SortedDictionary<int, Period>();
            SortedDictionary<int, Period> elseDic = new SortedDictionary<int, Period>();
            foreach (var item in list)
            {
                if (item.GetRealId() >= 16384)
                {
                    minuteDic[item.GetRealId()] = item;
                }
                else if (item.GetRealId() >= 12544)
                {
                    elseDic[item.GetRealId() - 5000] = item;
                }
                else
                {
                    elseDic[item.GetRealId()] = item;
                }
            }
            list.Clear();
            foreach (var item in minuteDic)
            {
                list.Add(item.Value);
            }
            foreach (var item in elseDic)
            {
                list.Add(item.Value);
            }
        }

        private void BackLabel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                // A single click sends an Escape key press through keybd_event, so the back button
                // acts like pressing Escape.
                WinApi.keybd_event((byte)KeyInterop.VirtualKeyFromKey(Key.Escape), 0, 0, 0);
            }
        }

        private void ColumnShowLabel_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1)
            {
                // Toggling recomputes the grid count and redraws with TurnPage.None, so the same
                // first row stays at the top.
                this._isColumnShow = !this._isColumnShow;
                this.ColumnShowLabel.Content = new WeldalioIcon(this._isColumnShow ? "DrawingGroup.Merge" : "DrawingGroup.Breakdown");
                this.ColumnShowLabel.ToolTip = Languages.GetCurrentLanguageText(this._isColumnShow ? "单栏显示" : "自动分列", false, false);
                RefreshMutipleCount();
                RefreshData(TurnPage.None);
            }
        }

        /// <summary>
        /// 刷新用来显示数据的DataGrid
        /// </summary>
        /// <param name="displayCount">当前一栏需要显示的信息按钮数（m*n）（页面上限）</param>
        /// <param name="turnPage">是否根据翻页刷新数据</param>
        private async Task RefreshDataGridAsync(int displayCount, TurnPage turnPage, bool reselect = false)
        {
            try
            {
                var allData = _candleDataHandler.GetAllCandleCacheData();
                Dictionary<DateTime, Dictionary<Field, FieldValue>> pageData = null;
                //添加翻页指针
                var indexList = allData.Select(c => c.Key).Reverse().ToList();
                int durationIndex = indexList.IndexOf(_firstCandleDataDateTime);
                // At index 0 there is no earlier page; the tip appears on the first visible grid.
                if (turnPage == TurnPage.PageUp && durationIndex == 0)
                {
                    TippBox.Show("Common.TipBox.AlreadyLatest", _dataGridList.Where(d => d.IsVisible).First());
                    return;
                }
                // Page down when the rows left from the current start do not exceed a page. With
                // 1000 cached rows, start 960 and 40 per page, 40 >= 40, so three pages (120
                // candles) are requested through RequestFrontCandleData unless the handler reports
                // the left end reached; the start is then found again in the enlarged list.
                if (turnPage == TurnPage.PageDown && displayCount >= indexList.Count - durationIndex) //缓存中剩余的数据能够显示的点
                {
                    if (!this._candleDataHandler.isDataToLeftEnd)
                    {//没有数据到头的情况下重新请求
                        await _candleDataHandler.RequestFrontCandleData(_security, displayCount * 3);
                        allData = _candleDataHandler.GetAllCandleCacheData();
                        indexList = allData.Select(c => c.Key).Reverse().ToList();
                        durationIndex = indexList.IndexOf(_firstCandleDataDateTime);
                    }
                    // If the last shown row is already the list's final entry there is nothing
                    // further; the tip goes on the last visible grid.
                    if (_lastCandleDataDateTime == indexList.Last())
                    {
                        TippBox.Show("Common.TipBox.AlreadyLast", _dataGridList.Where(d => d.IsVisible).Last());
                        return;
                    }
                }

                switch (turnPage)
                {
                    case TurnPage.PageUp:
                        // Page up steps back one page but never below 0: start 25 with 40 per page
                        // becomes 0.
                        durationIndex = durationIndex - displayCount < 0 ? 0 : durationIndex - displayCount;
                        break;
                    case TurnPage.PageDown:
                        // Page down advances one page, but when the page after that would run past
                        // the end it starts at Count - displayCount so the final page is full.
                        // With 100 rows, 40 per page and start 40, 40 + 80 > 100, so the new start
                        // is 60 and rows 60 to 99 show.
                        durationIndex = durationIndex + 2 * displayCount > indexList.Count ? indexList.Count - displayCount :
                        durationIndex + displayCount;
                        break;
                    case TurnPage.None:
                        break;
                }
                // With TurnPage.None the stored start is kept, so resizes and period refreshes
                // redraw from the same row.
                if (turnPage != TurnPage.None)
                {
                    _firstCandleDataDateTime = indexList[durationIndex];
                }
                var pageTimeList = indexList.Skip(durationIndex).Take(displayCount).ToList();
                // Reversing the filtered cache entries puts pageData in indexList order, the same
                // order as pageTimeList.
                pageData = allData.Where(d => pageTimeList.Contains(d.Key)).Reverse().ToDictionary(it => it.Key, it => it.Value);

                if (pageData.Count == 0)
                {
                    Logger.Error("K线报表界面请求数据失败", true);
                    return;
                }
                // Recorded for the end-of-data check on the next page down and for the export and
                // context menu range.
                _lastCandleDataDateTime = pageData.Last().Key;
                #region 数据处理
                // Each row is keyed by its candle time; the values are the raw field values the
                // grids take.
                Dictionary<object, Dictionary<Field, object>> datagridSource = new Dictionary<object, Dictionary<Field, object>>();
                foreach (var item in pageData)
                {
                    List<KeyValuePair<Field, FieldValue>> displayItem = item.Value.ToList();

                    // Every configured column gets a cell, and missing fields get an empty
                    // FieldValue; this also guarantees that the date and week entries searched for
                    // below exist.
                    foreach (var fieldKey in _fieldIndexDic)
                    {
                        if (!item.Value.ContainsKey(fieldKey.Key))
                        {
                            displayItem.Add(new KeyValuePair<Field, FieldValue>(fieldKey.Key, new FieldValue()));
                        }
                    }

                    DateTime? theDayDateTime = null;
                    if (item.Value.ContainsKey(QuoteFields.date_time))
                    {
                        // With a week column, the date field is read as a yyyyMMdd string and
                        // rewritten as yyyy-MM-dd in place. The week cell gets the last character
                        // of the current culture's day name, such as 三 from 星期三 under zh-CN. If
                        // parsing fails, the cell keeps its raw value and theDayDateTime stays
                        // null, which skips the daily position increase.
                        if (_fieldIndexDic.ContainsKey(CandleDataConverter.WeekField))
                        {
                            if (DateTime.TryParseExact(item.Value[QuoteFields.date_time].ValueAsString(), "yyyyMMdd", null, DateTimeStyles.None, out DateTime dateTime))
                            {
                                theDayDateTime = dateTime;
                                string week = CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dateTime.DayOfWeek);
                                var keyValueWeek = displayItem.FirstOrDefault(v => v.Key.FieldID == QuoteFields.date_time.FieldID);
                                // Remove then Insert at the same index keeps the column order of
                                // displayItem.
                                var index = displayItem.IndexOf(keyValueWeek);
                                displayItem.Remove(keyValueWeek);
                                displayItem.Insert(index, new KeyValuePair<Field, FieldValue>(QuoteFields.date_time, new FieldValue(FieldDataType.DateTime, dateTime.ToString("yyyy-MM-dd"))));

                                var keyValueDate = displayItem.FirstOrDefault(v => v.Key.FieldID == CandleDataConverter.WeekField.FieldID);
                                var weekIndex = displayItem.IndexOf(keyValueDate);
                                displayItem.Remove(keyValueDate);
                                displayItem.Insert(weekIndex, new KeyValuePair<Field, FieldValue>(CandleDataConverter.WeekField, new FieldValue(FieldDataType.DateTime, week.Last())));
                            }
                        }
                        else
                        {
                            // Without a week column, the date field is seconds since 1970-01-01
                            // UTC. ToLocalTime treats the unspecified epoch as UTC, so under UTC+8
                            // the start is 08:00, and a value of 3600 gives 1970-01-01 09:00,
                            // shown as yyyy-MM-dd HH:mm.
                            DateTime startTime = System.TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
                            var fieldvalue = item.Value[QuoteFields.date_time];
                            DateTime dateTime = startTime.AddSeconds(fieldvalue.value.ValueAsDouble());
                            theDayDateTime = dateTime;
                            var keyValueDate = displayItem.FirstOrDefault(v => v.Key.FieldID == QuoteFields.date_time.FieldID);
                            var index = displayItem.IndexOf(keyValueDate);
                            displayItem.Remove(keyValueDate);
                            displayItem.Insert(index, new KeyValuePair<Field, FieldValue>(QuoteFields.date_time, new FieldValue(FieldDataType.DateTime, dateTime.ToString("yyyy-MM-dd HH:mm"))));
                        }
                    }

                    if (_fieldIndexDic.ContainsKey(QuoteFields.position_increase_daily) && theDayDateTime != null)//期货合约日增仓
                    {
                        // The daily increase is this bar's position minus the position of the
                        // previous bar, the next entry in indexList. A missing position counts as 0. The value is
                        // appended at the end of the row, which is a dictionary keyed by field, so
                        // its place in the list does not matter.
                        var index = indexList.IndexOf(theDayDateTime.Value);
                        // The bar must be found in indexList and have a following entry; the final
                        // entry has no earlier bar, so its cell keeps the empty placeholder.
                        if (index > -1 && index + 1 < indexList.Count)
                        {
                            DateTime lastday = indexList[index + 1];
                            if (allData.ContainsKey(lastday) && !lastday.Equals(theDayDateTime.Value))
                            {
                                Dictionary<Field, FieldValue> fieldValues = allData[lastday];
                                double position = item.Value.ContainsKey(QuoteFields.position) ? item.Value[QuoteFields.position].ValueAsDouble() : 0;
                                double yesterdayposition = fieldValues.ContainsKey(QuoteFields.position) ? fieldValues[QuoteFields.position].ValueAsDouble() : 0;
                                var positionIncreaseItem = displayItem.FirstOrDefault(v => v.Key.FieldID == QuoteFields.position_increase_daily.FieldID);
                                displayItem.Remove(positionIncreaseItem);
                                // A position of 5200 against 5000 for the previous bar stores 200;
                                // the empty placeholder is removed first so the field appears only
                                // once.
                                displayItem.Add(new KeyValuePair<Field, FieldValue>(QuoteFields.position_increase_daily, new FieldValue(FieldDataType.Double, position - yesterdayposition)));
                            }
                        }
                    }

                    // Only the inner value of each FieldValue is passed on.
                    datagridSource.Add(item.Key, displayItem.ToDictionary(d => d.Key, d => d.Value.value));
                }
                #endregion

                // Grid i takes rows i*_curRowCount up to (i+1)*_curRowCount. With 20 rows per grid
                // and 60 rows, grid 0 gets 0-19, grid 1 gets 20-39 and grid 2 gets 40-59. Grids
                // past _mutipleCount keep their old data, but RefreshData collapses them.
                for (int i = 0; i < _dataGridList.Count; i++)
                {
                    if (i < _mutipleCount)
                    {
                        _dataGridList[i].WidgetDatas = datagridSource.Skip(_curRowCount * i).Take(_curRowCount).ToDictionary(t => t.Key, t => t.Value);
                    }
                }
                if (!reselect)
                {
                    // After a page up reached through MoveUp, the last row of the last visible
                    // grid is selected so the cursor keeps moving upward; every other case selects
                    // the first row of the first grid.
                    if (turnPage == TurnPage.PageUp)
                    {
                        var grid = _dataGridList.LastOrDefault(d => d.Visibility == Visibility.Visible);
                        if (grid != null)
                        {
                            grid.ContributionGrid.SelectedIndex = grid.WidgetDatas.Count - 1;
                            grid.ContributionGrid.Focus();
                        }
                    }
                    else
                    {
                        _dataGridList[0].ContributionGrid.SelectedIndex = 0;
                        _dataGridList[0].ContributionGrid.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("[RefreshDataGridAsync]刷新K线报表界面数据出错" + Environment.NewLine + ex.ToString(), true);
            }
        }

        /// <summary>
        /// 刷新单栏最大数和栏数
        /// </summary>
        void RefreshMutipleCount()
        {
            // Computes how many grids fit. With width 950 and a column set width of 300, floor
            // gives 3. The count is then capped at the pages the cache fills: 30 rows with 20 per
            // grid caps it at 2. The final check removes at most one grid: 3*300 + 2*50 = 1000 >
            // 950 would drop 3 to 2.
            if (_isColumnShow && _entiretyStyleDic.Count > 0)
            {
                double columnWidth = _entiretyStyleDic.Sum(t => t.Value.Width.Value);
                _mutipleCount = (int)Math.Floor(ActualWidth / _entiretyStyleDic.Sum(t => t.Value.Width.Value));
                _mutipleCount = Math.Max(1, _mutipleCount);//至少为1
                var allData = _candleDataHandler.GetAllCandleCacheData();
                if (allData.Count > 0 && _curRowCount > 0)
                {
                    int pagecount = (int)Math.Ceiling(allData.Count * 1.0 / _curRowCount);
                    _mutipleCount = pagecount < _mutipleCount ? pagecount : _mutipleCount;
                }
                if (_mutipleCount > 1 && _mutipleCount * columnWidth + (_mutipleCount - 1) * MUTIPLE_WIDTH > ActualWidth)
                {
                    _mutipleCount--;
                }
            }
            else
            {
                // Single-grid mode, or no column styles built yet.
                _mutipleCount = 1;
            }
        }

        /// <summary>
        /// Ignored before load. Grids beyond the count are collapsed, and visible ones share the
        /// width left after the gaps, e.g. (1000 - 2*50) / 3 = 300 for three grids.
        /// </summary>
        private void RefreshData(TurnPage turnPage, bool reselect = false)
        {
            if (!this.IsLoaded)
            {
                return;
            }
            for (int i = 0; i < _dataGridList.Count; i++)
            {
                _dataGridList[i].Visibility = i < _mutipleCount ? Visibility.Visible : Visibility.Collapsed;
                // Only grids whose visibility equals this control's own visibility are resized.
                if (_dataGridList[i].Visibility == this.Visibility)
                {
                    _dataGridList[i].Width = (this.ActualWidth - (_mutipleCount - 1) * MUTIPLE_WIDTH) / _mutipleCount;
                    _dataGridList[i].Margin = new Thickness(0, 0, i < _mutipleCount - 1 ? MUTIPLE_WIDTH : 0, 0);
                    _dataGridList[i].ResetGridColumnWidth();
                    _dataGridList[i].ResetGridRowHeight();
                }
            }
            // Not awaited, so this returns before the page is filled; RefreshDataGridAsync catches
            // and logs its own exceptions.
            RefreshDataGridAsync(_curRowCount * _mutipleCount, turnPage, reselect);
        }

        /// <summary>
        /// 初始化菜单栏列表
        /// </summary>
        void InitMenuItems()
        {
            MenuItemList.Add(new AddFavouriteMenuItem() { HeaderTextKey = "Charting.AddToFavourite.Futures", InputGestureText = "Insert" });
            MenuItemList.Add(new RemoveFavouriteMenuItem() { HeaderTextKey = "Charting.RemoveFromFavourite.Futures", InputGestureText = "Delete" });
            MenuItemList.Add(new AddBlockMenuItem());
            MenuItemList.Add(new SpliterMenuItem());
            MenuItemList.Add(new DataExportMenuItem());
            // Items are added in list order, and a fresh ContextMenu replaces any set before.
            this.ContextMenu = new ContextMenu();
            foreach (var item in MenuItemList)
            {
                this.ContextMenu.Items.Add(item);
            }
        }

        /// <summary>
        /// Captured at construction; StartDataFeed compares against it so texts are redone only
        /// after the language changes.
        /// </summary>
        private string _preLanguageID = Weldalio.UI.Theme.Languages.CurrentLanguageID;
        /// <summary>
        /// Does work only when loaded and the language differs from the last one seen; it then
        /// re-localizes the tooltips, the title and the period names.
        /// </summary>
        public void StartDataFeed()
        {
            var cur = Weldalio.UI.Theme.Languages.CurrentLanguageID;
            if (this.IsLoaded && cur != _preLanguageID)
            {
                _preLanguageID = cur;
                this.ColumnShowLabel.ToolTip = Languages.GetCurrentLanguageText(this._isColumnShow ? "单栏显示" : "自动分列", false, false);
                this.BackLabel.ToolTip = Languages.GetCurrentLanguageText("返回", false, false);
                this.TitleTextBlock.Text = Languages.GetCurrentLanguageText(this.SecurityName + " " + Security.Code.ToString() + " K线报表", false, false);
                LoadPeriodComboBoxDataSource();
            }
        }

        /// <summary>
        /// Rebuilds the column styles, cell styles and field positions from the header table for
        /// the current security and period. Header texts and fields already present are skipped, so
        /// the first occurrence wins and positions run 0, 1, 2 without gaps. Date and week columns
        /// align left, and all others align right. The main window's minimum width becomes one
        /// column set plus 10; widths of 120, 90 and 90 give 310.
        /// </summary>
        void ResetDic()
        {
            _fieldIndexDic.Clear();
            _cellDataStyleDic.Clear();
            _entiretyStyleDic.Clear();
            int i = 0;
            var headerDic = CandleDataConverter.GetHeaderDic(_security, KLinePeriod);
            var columnWidthDic = CandleDataConverter.GetColumnWidthDic(KLinePeriod);
            foreach (var item in headerDic)
            {
                var headerKey = item.Value;
                if (!_entiretyStyleDic.ContainsKey(headerKey))
                {
                    bool hasColumnWidth = columnWidthDic.TryGetValue(item.Key, out var width);
                    _entiretyStyleDic.Add(headerKey, new EntiretyStyle()
                    {
                        Width = hasColumnWidth ? width : MIN_COLUMN_WIDTH,
                        Field = item.Key,
                        HorizontalAlignment = item.Key.FieldID == CandleDataConverter.WeekField.FieldID || item.Key.FieldID == QuoteFields.date_time.FieldID ? HorizontalAlignment.Left : HorizontalAlignment.Right,
                        Thickness = new Thickness(5, 3, 5, 3)
                    });
                }
                if (!_cellDataStyleDic.ContainsKey(item.Key))
                {
                    _cellDataStyleDic.Add(item.Key, new CellDataStyle()
                    {
                        FieldValueFormat = FieldValueFormat.Easy,
                        FieldValueColor = FieldValueColor.yellow
                    });
                }
                if (!_fieldIndexDic.ContainsKey(item.Key))
                {
                    _fieldIndexDic.Add(item.Key, i++);
                }
            }
            double columnWidth = _entiretyStyleDic.Sum(t => t.Value.Width.Value);
            Application.Current.MainWindow.MinWidth = columnWidth + 10;
        }
        #endregion

        private async void MultyplePeriodComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The period combo box is filled by its own Loaded handler, so selections raised
            // before this control is loaded are ignored.
            if (!this.IsLoaded)
            {
                return;
            }
            if (e.AddedItems.Count > 0)
            {
                Period addedPeriod = e.AddedItems[0] as Period;
                // The export tip is shown only for minute periods.
                KLineExportTipTextBlock.Visibility = addedPeriod.IsMinute ? Visibility.Visible : Visibility.Collapsed;
                //修改了报价表的周期需要重新请求数据
                //相应的更改DataGrid中绑定的source
                this._candleDataHandler.KlinePeriod = addedPeriod;
                this.KLinePeriod = addedPeriod;
                // Order matters: the cache is refilled first, then the styles follow the new
                // period, the grid count uses both the new widths and the new row total, and only
                // then are grids created and the page drawn.
                await RequestDataAsync();
                ResetDic();
                RefreshMutipleCount();
                RefreshDataGridList();
                RefreshData(TurnPage.None);
            }
        }

        /// <summary>
        /// Reads the stored adjustment key, passes its right to the handler, clears the cache and
        /// requests 1000 candles up to the server time. The page start is set to the cache's last
        /// entry, which is index 0 of the reversed list; with an empty cache the old start is kept.
        /// </summary>
        async Task RequestDataAsync()
        {
            string fq = Sdk.RightManager.instance.get_key_value("fuquan_state");
            var right = Sdk.RightManager.instance.GetRight(fq);

            _candleDataHandler.ClearData();
            _candleDataHandler.RightOpt = right;
            var endTime = Weldalio.Core.DataCenter.Current.ServerTimeV2;
            await _candleDataHandler.RequestCandleData(_security, 1000, endTime);
            var allData = _candleDataHandler.GetAllCandleCacheData();
            if (allData.Count > 0)
            {
                _firstCandleDataDateTime = allData.Last().Key;
            }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first resize can come before any period is chosen, so the styles are built from
            // the current KLinePeriod if they are still empty.
            if (_entiretyStyleDic.Count == 0)
            {
                ResetDic();
            }
            // Runs before RefreshDataGridList recomputes _curRowCount, so the grid count uses the
            // previous row count.
            RefreshMutipleCount();
            RefreshDataGridList(true);
            RefreshData(TurnPage.None);
        }

        /// <summary>
        /// 刷新DataGrid列表
        /// </summary>
        /// <param name="sizeChanged">size发生改变</param>
        void RefreshDataGridList(bool sizeChanged = false)
        {
            if (_dataGridList.Count < _mutipleCount)
            {
                for (int i = _dataGridList.Count; i < _mutipleCount; i++)
                {
                    NewContributionDataGridWidget dataGrid = new NewContributionDataGridWidget(false);
                    dataGrid.ContributionGrid.BorderThickness = new Thickness(1, 0, 1, 0);
                    dataGrid.Focusable = true;
                    dataGrid.ContributionGrid.SelectionChanged += (object sender, SelectionChangedEventArgs e) =>
                    {
                        // Clearing a selection raises the event with index -1, which is ignored,
                        // so clearing the other grids does not re-enter this logic.
                        if (dataGrid.ContributionGrid.SelectedIndex > -1)
                        {
                            _selectedGridWidget = dataGrid;
                            //选中行时的键盘操作
                            if (!(dataGrid.ContributionGrid.IsFocused))
                            {
                                dataGrid.ContributionGrid.Focus();
                            }
                            foreach (var grid in _dataGridList)
                            {
                                if ((grid != dataGrid) && grid.ContributionGrid.SelectedIndex != -1)
                                {
                                    grid.ContributionGrid.SelectedIndex = -1;
                                }
                            }
                        }
                    };
                    _dataGridList.Add(dataGrid);
                    DataStackPanel.Children.Add(dataGrid);
                }
            }
            for (int i = 0; i < _dataGridList.Count; i++)
            {
                if (i < _mutipleCount)
                {
                    _dataGridList[i].Security = this.Security;
                    if (!CompareEntiretyStyle(_dataGridList[i].EntiretyStyle, _entiretyStyleDic))
                    {
                        _dataGridList[i].FieldIndex = this._fieldIndexDic;
                        // A copy is stored because ResetDic clears and refills _entiretyStyleDic
                        // in place; holding the same instance would make the comparison above
                        // always equal. Field positions and cell styles are shared instances.
                        _dataGridList[i].EntiretyStyle = _entiretyStyleDic.ToDictionary(t => t.Key, t => t.Value);
                        _dataGridList[i].CellDataStyle = this._cellDataStyleDic;
                    }
                }
                if (sizeChanged)
                {
                    // The height is what is left under the toolbar, and rows are floor(height / 25
                    // - 1), at least 1. Every grid gets the same value, and hidden grids are sized
                    // too.
                    _dataGridList[i].Height = this.ActualHeight - TopToolBar.ActualHeight;
                    int count = (int)Math.Floor((_dataGridList[i].Height / ROW_HEIGHT - 1));
                    this._curRowCount = count > 1 ? count : 1;
                    _dataGridList[i].MaxRowCount = _curRowCount;//datagrid总行数必须包含标题行
                    _dataGridList[i].Width = (this.ActualWidth - (_mutipleCount - 1) * MUTIPLE_WIDTH) / _mutipleCount;
                    _dataGridList[i].Margin = new Thickness(0, 0, i < _mutipleCount - 1 ? MUTIPLE_WIDTH : 0, 0);
                    _dataGridList[i].ResetGridColumnWidth();
                    _dataGridList[i].ResetGridRowHeight();
                }
            }
        }

        /// <summary>
        /// 弹出右键菜单
        /// </summary>
        private void UserControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Each ICandleDataSettable item receives the current security, the handler's period
            // and the page range. Because rows run in reversed cache order, FirstKLine gets the
            // last row's time and LastKLine gets the first row's.
            foreach (var item in this.ContextMenu.Items)
            {
                if (item is Separator)
                {
                    continue;
                }
                if (item is ICandleDataSettable set)
                {
                    set.Security = this.Security;
                    set.KLinePeriod = _candleDataHandler.KlinePeriod;
                    set.RightOpt = this.RightOpt;
                    set.FirstKLine = this._lastCandleDataDateTime;
                    set.LastKLine = this._firstCandleDataDateTime;
                    set.SecurityName = this.SecurityName;
                }
                if (item is IMenuItem menuItem)
                {
                    menuItem.OnNotifyContextMenuOpening(this.Security, this.MultyplePeriodComboBox.SelectedItem as Period);
                }
                else
                {
                    // Any non-separator item that is not an IMenuItem marks the event handled,
                    // which in WPF stops this menu from opening.
                    e.Handled = true;
                }
            }
        }

        private void UserControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // While the drop-down is open, the wheel is left to the period list.
            if (MultyplePeriodComboBox.IsDropDownOpen)
            {
                return;
            }
            if (e.Delta < 0)
            {
                MoveDown();
            }
            else
            {
                MoveUp();
            }
        }

        private void CandleReportControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                //向上移动
                case Key.Up:
                    MoveUp();
                    e.Handled = true;
                    break;
                //向下移动
                case Key.Down:
                    MoveDown();
                    e.Handled = true;
                    break;
                //向后翻页
                case Key.Next:
                    // Page keys pass reselect true, so the selected row index in each grid is kept
                    // across the page turn.
                    RefreshData(TurnPage.PageDown, true);
                    e.Handled = true;
                    break;
                //向前翻页
                case Key.Prior:
                    RefreshData(TurnPage.PageUp, true);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// 向上移动焦点到上一行
        /// </summary>
        void MoveUp()
        {
            // Nothing happens until a row has been selected.
            if (_selectedGridWidget == null)
            {
                return;
            }
            if (_selectedGridWidget.ContributionGrid.SelectedIndex > 0)
            {
                _selectedGridWidget.ContributionGrid.SelectedIndex -= 1;
            }
            else
            {
                // At the top of the first grid a page up is requested. At the top of a later grid
                // the selection moves to the last row of the previous grid, which is full because
                // rows fill the grids in order.
                int index = _dataGridList.IndexOf(_selectedGridWidget);
                if (index == 0)
                {
                    RefreshData(TurnPage.PageUp, false);
                }
                else if (index > 0)
                {
                    _selectedGridWidget.ContributionGrid.SelectedIndex = -1;
                    _selectedGridWidget = _dataGridList[index - 1];
                    _selectedGridWidget.ContributionGrid.SelectedIndex = _curRowCount - 1;
                }
            }
        }

        /// <summary>
        /// 向下移动焦点到下一行
        /// </summary>
        void MoveDown()
        {
            if (_selectedGridWidget == null)
            {
                return;
            }
            // Stops at the last row of a partly filled grid, which holds the end of the page's
            // data.
            if (_selectedGridWidget.WidgetDatas.Count < _curRowCount && _selectedGridWidget.ContributionGrid.SelectedIndex == _selectedGridWidget.WidgetDatas.Count - 1)
            {
                return;
            }
            if (_selectedGridWidget.ContributionGrid.SelectedIndex < _curRowCount - 1)
            {
                _selectedGridWidget.ContributionGrid.SelectedIndex += 1;
            }
            else
            {
                int index = _dataGridList.IndexOf(_selectedGridWidget);
                // At the bottom of the last visible grid a page down is requested; otherwise the
                // selection moves to the first row of the next grid.
                if (index == _mutipleCount - 1)
                {
                    RefreshData(TurnPage.PageDown, false);
                }
                else if (index > -1)
                {
                    _selectedGridWidget.ContributionGrid.SelectedIndex = -1;
                    _selectedGridWidget = _dataGridList[index + 1];
                    _selectedGridWidget.ContributionGrid.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// 判断两个dictionary是否相同
        /// </summary>
        /// <param name="pairsA"></param>
        /// <param name="pairsB"></param>
        /// <returns></returns>
        bool CompareEntiretyStyle(Dictionary<string, EntiretyStyle> pairsA, Dictionary<string, EntiretyStyle> pairsB)
        {
            try
            {
                if (pairsA != null && pairsB != null && pairsA.Count == pairsB.Count)
                {
                    foreach (var pairKV in pairsA)
                    {
                        EntiretyStyle pairV = pairsB[pairKV.Key];
                        if (pairKV.Value.Field != pairV.Field || pairKV.Value.Width != pairV.Width || pairKV.Value.HorizontalAlignment != pairV.HorizontalAlignment || pairKV.Value.Thickness != pairV.Thickness)
                        {
                            return false;
                        }
                    }
                    return true;
                }
                return false;
            }
            catch { return false; }
        }

        /// <summary>
        /// A single click runs the export command for the main window with the same security,
        /// period and page range passed to the context menu items.
        /// </summary>
        private void ExportButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount != 1)
            {
                return;
            }
            ConsoleCommands.OpenDataExportCommand.command.Execute(new CandleDataEventArgs()
            {
                Security = this.Security,
                KLinePeriod = this._candleDataHandler.KlinePeriod,
                RightOpt = this.RightOpt,
                FirstKLine = this._lastCandleDataDateTime,
                LastKLine = this._firstCandleDataDateTime,
                SecurityName = this.SecurityName
            }, Application.Current.MainWindow);
        }
    }
}
