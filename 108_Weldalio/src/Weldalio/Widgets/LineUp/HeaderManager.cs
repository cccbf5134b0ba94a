/*
 * Coordinates the column headers of a securities grid: it builds each header with its sort,
 * filter, visual and summary widgets, and keeps the histogram and graph headers that can be
 * redrawn. It wires the sort, filter, visual and chart managers around one shared summary-data
 * object. The constructor creates that summary object first, hands it to the filter and visual
 * managers, and subscribes to the grid's securities_changed event. On each change the handler
 * compares the filter manager's source list with the last one seen, then either replots empty
 * headers, only refreshes the histogram, or requests fresh peak and summary values. The show and
 * hide calls switch summary data and visual panels on and off and make the grid reload.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.LineUp;
using Weldalio.Table.BaseModel;
using Weldalio.UI;
using Weldalio.UI.Attach;

namespace Weldalio.Widgets.LineUp
{
    internal class HeaderManager : IGridManagerFunc, ICreateCustomGridHeader
    {
        /// <summary>
        /// Shared summary-row data object, created once in the constructor and passed to the filter
        /// and visual managers and to every histogram or graph header, so all of them read the same
        /// peak and summary values.
        /// </summary>
        private IGridSummaryRowData _requestSummaryInstance;

        /// <summary>
        /// The grid seen through the interfaces below; each is obtained with an as cast of the
        /// widget passed to the constructor.
        /// </summary>
        private ISecuritiesGridToHeader _securitiesGridToHeader { get; set; }
        private ISecuritiesGridMode _securitiesGridMode { get; set; }
        public ISetGridColumnWidth SetGridColumnWidth { get; set; }

        /// <summary>
        /// Chart data source built over the filter manager; PageBlock and CurrentGridBoardType read
        /// and write through it.
        /// </summary>
        private Weldalio.Widgets.DataToChart.IRequestChartData _requestChartData;

        /// <summary>
        /// Pop-up chart manager, created on the first CreatePopCefChart call and reused after that.
        /// </summary>
        private Weldalio.Widgets.DataToChart.IGridPopCefChart _gridPopChartManager;
        /// <summary>
        /// Fixed chart manager, created only when the grid mode supports data-to-chart; otherwise
        /// it stays null, which is why every use goes through the null-conditional operator.
        /// </summary>
        private Weldalio.Widgets.DataToChart.IGridFixedCefChart _gridFixedChartManager;

        public Weldalio.Core.Block PageBlock
        {
            get { return _requestChartData?.PageBlock; }
            // Only a change of block id is acted on: assigning a block with the current id does
            // nothing, while a new id swaps the block, closes any pop-up chart and refreshes the
            // fixed chart's button and window.
            set
            {
                if (_requestChartData != null
                    && (PageBlock?.id != value.id))
                {
                    _requestChartData.PageBlock = value;

                    _gridPopChartManager?.CloseWindow();
                    _gridFixedChartManager?.SetCefChartBtnVisible();
                    _gridFixedChartManager?.ReloadCefWindow();
                }
            }
        }

        public GridIdentity CurrentGridBoardType
        {
            get { return _requestChartData?.CurrentGridBoardType; }
            set
            {
                if (_requestChartData != null)
                {
                    _requestChartData.CurrentGridBoardType = value;
                }
            }
        }

        /// <summary>
        /// Header for the full_code summary column; the last one created wins, and it stays null
        /// until such a header exists.
        /// </summary>
        private GridHeaderHistogram _gridHeaderHistogram;
        /// <summary>
        /// Every histogram or graph header by field, redrawn by ReplotAll and Replot; creating a
        /// header again for the same field replaces the entry.
        /// </summary>
        private Dictionary<Field, IGridHeaderReplot> _headerReplot = new Dictionary<Field, IGridHeaderReplot>();
        /// <summary>
        /// Every header created, by field; the menu builders and the show or hide methods only act
        /// on headers found here.
        /// </summary>
        private Dictionary<Field, CustomGridHeader> _customGridHeaders = new Dictionary<Field, CustomGridHeader>();
        /// <summary>
        /// Source list from the last securities change that got past the no-change check, also
        /// reused by VisualPanelShowOrHide.
        /// </summary>
        private List<Security> _curSecurityList;

        private readonly object _lock = new object();

        public IGridSummaryRowData RequestSummaryInstance
        {
            get
            {
                lock (_lock)
                {
                    return _requestSummaryInstance;
                }
            }
        }

        public IGridHeaderSortManager GridHeaderSortManager { get; set; }
        public IGridHeaderFilterManager GridHeaderFilterManager { get; set; }
        public IGridHeaderVisualManager GridHeaderVisualManager { get; set; }
        public Weldalio.Widgets.DataToChart.IGridFixedCefChart FixedCefChartManager
        {
            get { return _gridFixedChartManager; }
        }

        public bool IsOnline
        {
            get
            {
                // A stored value of "bad_value" is overwritten with "true" in the settings store
                // and read as true; any other value counts as true only when it is exactly "true".
                string strIsOnline = Weldalio.Sdk.personal_center.instance.GetValue(
                        "basic_set/SercurityGrid/is_online"
                        );
                if (strIsOnline.Equals("bad_value"))
                {
                    Sdk.personal_center.instance.SetValue("basic_set/SercurityGrid/is_online", "true", true);
                    return true;
                }

                return strIsOnline == "true";
            }
        }

        public bool _showSummaryRowConfig { get; set; }

        /// <summary>
        /// True only when the summary-row setting (loaded at construction or set by
        /// VisualPanelShowOrHide) is on and the grid is in visualization mode.
        /// </summary>
        public bool SummaryRowIsVisable
        {
            get
            {
                return _showSummaryRowConfig
                    && (_securitiesGridMode.SecuritiesGridMode == SecuritiesGridType.GridVisualization);
            }
        }

        /// <summary>
        /// Order matters: the summary object must exist before the filter and visual managers that
        /// take it, and the filter manager before the chart data that wraps it.
        /// </summary>
        public HeaderManager(Weldalio.Sdk.ModuleModel.Widget SecuritiesGridInstance)
        {
            _securitiesGridToHeader = SecuritiesGridInstance as ISecuritiesGridToHeader;
            _securitiesGridMode = SecuritiesGridInstance as ISecuritiesGridMode;
            SetGridColumnWidth = SecuritiesGridInstance as ISetGridColumnWidth;

            _requestSummaryInstance = new RequestSummaryData()
            {
                GridManagerInstance = this,
            };

            GridHeaderSortManager = new HeaderSortingManager(_securitiesGridToHeader);
            GridHeaderFilterManager = new HeaderFilterManager(_requestSummaryInstance, _securitiesGridToHeader, this);

            _requestChartData = new Weldalio.Widgets.DataToChart.RequestChartData(
                GridHeaderFilterManager
                , SecuritiesGridInstance as Weldalio.Context.ISecuritiesSettable
                );

            HeaderVisualManager rowVisualManager = new HeaderVisualManager(_requestSummaryInstance, _securitiesGridToHeader);
            GridHeaderVisualManager = rowVisualManager;

            // The widget must implement ISecuritiesChangedable, since the subscription on the next
            // line uses the cast result directly.
            var changeableWidget = SecuritiesGridInstance as Weldalio.Sdk.ModuleModel.ISecuritiesChangedable;
            changeableWidget.securities_changed += HeaderManager_securities_changed;

            _showSummaryRowConfig = Weldalio.Sdk.personal_center.instance.GetValue(
                "basic_set/SercurityGrid/show_summary_row") == "true";

            if (_securitiesGridMode.SupportDataToChart)
            {
                _gridFixedChartManager = new Weldalio.Widgets.DataToChart.GridFixedChartManager(
                    _requestChartData,
                    SecuritiesGridInstance as Weldalio.Widgets.DataToChart.IGridFixedChartPosition);
            }
        }

        /// <summary>
        /// Chooses one of three paths from the filter manager's source list; the event's own
        /// collection is only used in the no-change check.
        /// </summary>
        async private void HeaderManager_securities_changed(ICollection<Security> securities, int totalCount)
        {
            List<Security> SecurityList = GridHeaderFilterManager.GetSourceSecuritys();
            // With fewer than two securities there is nothing to compare, so peak and summary data
            // are cleared and every registered header is replotted.
            if (SecurityList == null || SecurityList.Count < 2)
            {
                if (_securitiesGridMode.SupportDataToChart)
                {
                    Sdk.DataToChart.ChartCefManager.Instance.NotifyCefSecurityChanged(PageBlock.id.ToString());
                }
                _curSecurityList = SecurityList;

                _requestSummaryInstance.ClearPeakValueField();
                _requestSummaryInstance.ClearSummaryData();
                ReplotAll();

                return;
            }

            // Same count, and every incoming security already in the last list, counts as no
            // change, so only the histogram is refreshed from the market filter. Example: last
            // list of 10, new source list of 10, all event securities among the 10, so no peak or
            // summary request is sent.
            if (_curSecurityList != null
                && _curSecurityList.Count == SecurityList.Count)
            {
                if (securities.All(s => _curSecurityList.Contains(s)))
                {
                    UpdateHistogramCharData(GridHeaderFilterManager.GetMarketFilter());
                    return;
                }
            }

            _curSecurityList = SecurityList;

            if (_securitiesGridMode.SupportDataToChart)
            {
                Sdk.DataToChart.ChartCefManager.Instance.NotifyCefSecurityChanged(PageBlock.id.ToString());
            }

            // Peak values for the configured visual columns are awaited before the summary row is
            // filled, so histograms scale against the newly loaded minimum and maximum.
            List<uint> allVisualHeader = GridHeaderVisualManager.GetAllVisualHeader();
            if (allVisualHeader != null
                && allVisualHeader.Count > 0)
            {
                await _requestSummaryInstance.RequestColumnPeakValueAsync(allVisualHeader);
            }

            if (SummaryRowIsVisable)
            {
                // The histogram field stays null until a full_code summary header has been
                // created.
                _gridHeaderHistogram?.Replot();
                RequestSummaryInstance.RequestAllColumnValue(SecurityList);
            }
        }

        /// <summary>
        /// Empties the grid first, then asks it to request securities again.
        /// </summary>
        public void UpdateSercurityGrid()
        {
            _securitiesGridToHeader.ClearSecuritesGrid();
            _securitiesGridToHeader.RequestSecurites();
        }

        /// <summary>
        /// Non-zero fields default to two-way sorting; when the field has an entry in the header
        /// function table, that entry's sort, histogram type and button flags override the
        /// defaults. Summary-row columns also get a chart widget, the histogram for full_code and a
        /// bar graph for any other field, and both kinds are registered for replotting.
        /// </summary>
        public DataGridColumnHeader CreateCustomGridHeader(Field field, ColumnAlignment columnAlignment)
        {
            CustomGridHeader customGridHeader = new CustomGridHeader(field, this, _securitiesGridToHeader)
            {
                Cursor = Cursors.Hand
            };

            if (!field.Equals(Weldalio.Core.QuoteFields.zero))
            {
                customGridHeader.GridHeaderSortType = SortType.AscendAndDescend;
            }

            GridHeaderFunction headerFunc;
            if (LineUpConfig.Instance.DicGridHeaderFunction.TryGetValue(field.FieldID
                , out headerFunc))
            {
                if (headerFunc.IsSummaryRow
                    && field.Equals(Weldalio.Core.QuoteFields.full_code))
                {
                    _gridHeaderHistogram = new GridHeaderHistogram(_requestSummaryInstance,
                        GridHeaderFilterManager,
                        SetGridColumnWidth);
                    _gridHeaderHistogram.Tag = field;

                    _headerReplot[field] = _gridHeaderHistogram;
                    customGridHeader.Histogram = _gridHeaderHistogram;

                }
                if (headerFunc.IsSummaryRow
                    && !field.Equals(Weldalio.Core.QuoteFields.full_code))
                {
                    GridHeaderGraph gridHeaderGraph = new GridHeaderGraph(_requestSummaryInstance,
                        GridHeaderFilterManager,
                        SetGridColumnWidth);
                    gridHeaderGraph.Tag = field;

                    _headerReplot[field] = gridHeaderGraph;
                    customGridHeader.GraphCanvas = gridHeaderGraph;
                }

                // Replaces the default set above, so a configured field always takes its sort type
                // from the table.
                customGridHeader.GridHeaderSortType = headerFunc.Sort;
                customGridHeader.HistogramType = headerFunc.Histogram;
                customGridHeader.FilterBtnVisible = headerFunc.IsFilter;
                customGridHeader.VisualBtnVisible = headerFunc.IsVisual;
            }

            _customGridHeaders[field] = customGridHeader;

            return customGridHeader;
        }

        /// <summary>
        /// Returns null for a field whose header has not been created.
        /// </summary>
        public CustomGridHeader GetCustomGridHeader(Field field)
        {
            CustomGridHeader customGridHeader;
            if (!_customGridHeaders.TryGetValue(field, out customGridHeader))
            {
                return null;
            }

            return customGridHeader;
        }

        /// <summary>
        /// Like the two methods after it, returns null when no header exists for the field and
        /// otherwise lets that header build the menu.
        /// </summary>
        public MenuItem CreateFilterMenu(Field field)
        {
            if (!_customGridHeaders.ContainsKey(field))
            {
                return null;
            }

            return _customGridHeaders[field].CreateFilterMenu(field);
        }

        public MenuItem CreateVisualMenu(Field field)
        {
            if (!_customGridHeaders.ContainsKey(field))
            {
                return null;
            }

            return _customGridHeaders[field].CreateVisualMenu(field);
        }

        public MenuItem CreateChartMenu(Field field)
        {
            if (!_customGridHeaders.ContainsKey(field))
            {
                return null;
            }

            return _customGridHeaders[field].CreateChartMenu(field);
        }

        /// <summary>
        /// Hands the market-filter charts to the histogram and, for each key present in both, takes
        /// IsSelected from the chart in dicData before replotting; nothing happens while no
        /// histogram header exists.
        /// </summary>
        public void UpdateHistogramCharData(Dictionary<FilterMarketType, BarChartBase> dicData)
        {
            if (_gridHeaderHistogram == null)
            {
                return;
            }

            _gridHeaderHistogram.CharData = dicData;
            foreach (var item in _gridHeaderHistogram.CharData)
            {
                BarChartBase newChart;
                if (dicData.TryGetValue(item.Key, out newChart))
                {
                    item.Value.IsSelected = newChart.IsSelected;
                }
            }

            _gridHeaderHistogram.Replot();
        }

        /// <summary>
        /// Runs through the application dispatcher with Invoke, so the redraw happens on the UI
        /// thread and the caller waits until every registered header has replotted.
        /// </summary>
        public void ReplotAll()
        {
            Application.Current.Dispatcher.Invoke(
                () => 
                {
                    foreach (var item in _headerReplot)
                    {
                        item.Value.Replot();
                    }
                });
        }

        /// <summary>
        /// Replots only headers whose numeric FieldID, turned into a string, is in fields; for
        /// example an entry "12" matches the header of field 12. The grid then requests securities
        /// once, after all the replots.
        /// </summary>
        public void Replot(List<string> fields)
        {
            Application.Current.Dispatcher.Invoke(
                () =>
                {
                    foreach (var item in _headerReplot)
                    {
                        if (fields.Contains(item.Key.FieldID.ToString()))
                        {
                            item.Value.Replot();
                        }
                    }
                    _securitiesGridToHeader.RequestSecurites();
                });
        }

        /// <summary>
        /// Turning on replots the histogram and fills the summary row for the last stored list;
        /// turning off clears summary data. The flag is stored so SummaryRowIsVisable follows it,
        /// and only headers that have a visual panel are shown or collapsed.
        /// </summary>
        public void VisualPanelShowOrHide(bool IsVisable)
        {
            if (IsVisable)
            {
                _gridHeaderHistogram?.Replot();

                RequestSummaryInstance.RequestAllColumnValue(_curSecurityList);
            }
            else
            {
                RequestSummaryInstance.ClearSummaryData();
            }

            _showSummaryRowConfig = IsVisable;

            foreach (var item in _customGridHeaders)
            {
                if (item.Value.VisualPanel != null)
                {
                    item.Value.VisualPanel.Visibility = IsVisable ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Switches histogram cells for all columns at once: turning on adds every peak field and
        /// awaits peak values for all supported peak and summary fields, while turning off clears
        /// the peak fields.
        /// </summary>
        async public void VisualizationAllShowOrHide(bool IsVisable)
        {
            if (IsVisable)
            {
                _requestSummaryInstance.AddAllPeakValueField();

                List<uint> allFileds = new List<uint>();

                allFileds.AddRange(LineUpConfig.Instance.SupportPeakFields);
                allFileds.AddRange(LineUpConfig.Instance.SupportSummaryFields);
                await _requestSummaryInstance.RequestColumnPeakValueAsync(allFileds);
            }
            else
            {
                _requestSummaryInstance.ClearPeakValueField();
            }

            // Only headers whose Tag field is in the supported visual list get their cell mode
            // set, either to Histogram or back to Null.
            foreach (var customGridHeader in _customGridHeaders)
            {
                var field = (customGridHeader.Value as FrameworkElement).Tag as Field;
                if (LineUpConfig.Instance.SupportVisualFields.Contains(field.FieldID))
                {
                    GridHeaderVisualManager.CellShowOrHideHistogram(field, IsVisable);
                }
            }
            // Clearing and re-requesting securities makes the grid rebuild its cells with the new
            // visual modes.
            _securitiesGridToHeader.ClearSecuritesGrid();
            _securitiesGridToHeader.RequestSecurites();
        }

        public void ClearFilter()
        {
            GridHeaderFilterManager.ClearAllFilter();
        }
        
        /// <summary>
        /// Later calls reuse the manager and only load a chart with the new title.
        /// </summary>
        public void CreatePopCefChart(string titleText)
        {
            if (_gridPopChartManager == null)
            {
                _gridPopChartManager = new Weldalio.Widgets.DataToChart.GridPopChartManager(
                    _requestChartData, this
                    );
            }

            _gridPopChartManager.LoadPopCefChart(titleText);
        }

        /// <summary>
        /// Hiding the fixed chart also closes the pop-up chart window; each call is skipped when
        /// its manager does not exist.
        /// </summary>
        public void SetFixedCefChartVisible(bool visible)
        {
            if (!visible)
            {
                _gridPopChartManager?.CloseWindow();
            }
            _gridFixedChartManager?.SetWindowVisible(visible);

            _gridFixedChartManager?.SetCefChartBtnVisible();
        }
    }
}
