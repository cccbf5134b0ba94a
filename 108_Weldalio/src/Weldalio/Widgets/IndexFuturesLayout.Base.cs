/*
 * Shows a live, scrollable list of individual trades for one security in a WPF DataGrid. Trades
 * are cached in BigDataList, sorted by time. FirstIndex picks a window of RowCount cached entries,
 * and that window is copied into a fixed-size DataTable that the grid displays. Keyboard,
 * mouse-wheel and resize handlers move the window. Moving up past the oldest cached trade requests
 * older history. BigDataList and FirstIndex are shared with push and reply handlers under _sync.
 * RowCount must be computed by a sized layout before any data can be requested or shown.
 */
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.DataVisualization;
using Weldalio.Sdk;
using Weldalio.Sdk.Extension;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Widgets
{
    /// <summary>
    /// 逐笔成交 base
    /// </summary>  
    internal partial class IndexFuturesLayout : Widget, ISecuritySettable
    {
        /// <summary>
        /// These header texts are used three ways: as DataTable column names, as the property names
        /// the grid binds to, and as keys into _column_configs. Renaming one changes all three.
        /// </summary>
        private const string DEAL_TIME = "时间";
        private const string PRICE = "成交";
        private const string COUNT = "现手";
        private const string RISE = "增仓";
        private const string PROPERTY = "开平";

        private readonly DataGrid _data_grid;
        TextBlock TipBlock;
        /// <summary>
        /// Reference price for colouring trade prices in insert_to_dr. It stays 0 until
        /// RequestAllStart reads the previous close or the previous settlement.
        /// </summary>
        private double pre_close = 0;
        private readonly DataTable _data_table;
        /// <summary>
        /// Nominal pixel height of a row. ResizeCloumnHeight divides the usable height by this
        /// value to get RowCount.
        /// </summary>
        private const double row_height = 25;
        /// <summary>
        /// Holds the live trade subscription. It is stopped and cleared before a new subscription
        /// is added, and again when the feed stops.
        /// </summary>
        private List<Core.Protocols.DataPushJob> HistoryPushJobs = new List<Core.Protocols.DataPushJob>();
        /// <summary>
        /// Cache of accepted trades, keyed by trade time and re-sorted ascending in DoHistoryData.
        /// The visible rows are the RowCount entries starting at FirstIndex.
        /// </summary>
        private List<KeyValuePair<DateTime, row_item_data>> BigDataList = new List<KeyValuePair<DateTime, row_item_data>>();
        /// <summary>
        /// RowCount from the previous resize. OnSizeChanged compares against it to detect that the
        /// view grew.
        /// </summary>
        private int PreRowCount = 0;
        /// <summary>
        /// Number of visible rows. It stays 0 until the first sized layout, and requests, window
        /// moves and repaints are skipped while it is 0.
        /// </summary>
        private int RowCount = 0;
        /// <summary>
        /// Size of the latest history request. DoHistoryData compares the reply length with it when
        /// trimming an upward page.
        /// </summary>
        private int RequestCount = 0;
        /// <summary>
        /// JCID: 20170830001
        /// 加注锁，当缓存数据改变时，下标位置需要锁定
        /// </summary>
        private int _FirstIndex = 0;
        /// <summary>
        /// Setting this clamps the value to [0, Count - RowCount] and repaints at once. Example:
        /// with 100 cached and 20 rows, 95 becomes 80 and -3 becomes 0. With only 5 cached, Min
        /// gives -15 and Max gives 0. The Monitor lock is reentrant, so callers that already hold
        /// _sync can set it.
        /// </summary>
        private int FirstIndex
        {
            get { return _FirstIndex; }
            set
            {
                lock (_sync)
                {
                    _FirstIndex = Math.Max(0, Math.Min(value, BigDataList.Count - RowCount));
                    ShowDataToView(_FirstIndex, BigDataList);
                }
            }
        }
        /// <summary>
        /// True while an older-history request started by DoKeyUp is pending. Further upward moves
        /// at the top are ignored until DoHistoryData clears it.
        /// </summary>
        private bool IsKeyOrPageUp = false;

        /// <summary>
        /// Fields for the realtime request in RequestAllStart. pre_settlement is added or removed
        /// there depending on the market.
        /// </summary>
        private List<Core.QuoteField> _fields = new List<Core.QuoteField>()
        {
            QuoteFields.prev_close
        };
        /// <summary>
        /// Chooses which time zone SaveaDataToDir converts trade times to. It starts from the
        /// product version flag and is later updated from user settings in on_applied.
        /// </summary>
        private bool _showExchangeTime = false;

        /// <summary>
        /// Hint bar laid over the bottom of the grid. It appears when new trades arrive while the
        /// view is scrolled back.
        /// </summary>
        private Border Tipborder = new Border
        {
            CornerRadius = new CornerRadius(3),
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom,
            Visibility = Visibility.Collapsed
        };

        /// <summary>
        /// The order here fixes the DataTable column order, and so the column indexes 0 to 4 that
        /// ResizeColumnWidth addresses. The widths are only the initial widths.
        /// </summary>
        private readonly column_config[] _column_configs = new column_config[]
        {
            new column_config { name = DEAL_TIME, width = 61 },
            new column_config { name = PRICE, width = 55 },
            new column_config { name = COUNT, width = 50 },
            new column_config { name = RISE, width = 45 },
            new column_config { name = PROPERTY, width = 40 }
        };

        /// <summary>
        /// Fields requested for both the history requests and the live subscription, so cached rows
        /// from either source carry the same values.
        /// </summary>
        private readonly Core.QuoteField[] TradeFields = new Core.QuoteField[]
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.volclass,
            QuoteFields.latest_transaction_volume,
            QuoteFields.position_increase,
            QuoteFields.transaction_count
        };

        private Core.Security _security = Core.Security.BadSecurity;
        /// <summary>
        /// Time of the last push-driven repaint. done_subscribe_data throttles repaints against it.
        /// </summary>
        private DateTime PrePushTickCount = DateTime.Now;
        /// <summary>
        /// Number of pushed rows accepted since the last repaint. ShowPushData uses it to tell
        /// whether the view was at the newest rows before those pushes.
        /// </summary>
        private int PushCount;
        /// <summary>
        /// Guards BigDataList and FirstIndex, which are touched both by UI handlers and by history
        /// replies and pushes.
        /// </summary>
        private object _sync = new object();

        //默认层
        public IndexFuturesLayout(ViewableModule parentModule) : base(parentModule)
        {
            TipBlock = new TextBlock()
            {
                Padding = new Thickness(5, 2, 5, 2),
                Text = "有新的成交信息，点击查看"
            };

            _data_grid = new DataGrid();
            _data_table = new DataTable();

            // The layout must be built after _data_grid exists, because it places the grid.
            // InitDataGrid then adds the table columns and binds the table.
            Child = CreateDefaultLayout();
            InitDataGrid();

            // A resize recomputes the row count and may reload data. Loaded applies column widths
            // once the grid has columns and an actual width.
            SizeChanged += (sender, e) => OnSizeChanged();
            Loaded += (sender, e) => ResizeColumnWidth();

            Tipborder.SetBackgroundKey(BrushKeys.T2);
            Tipborder.Child = TipBlock;
            TipBlock.SetForegroundKey(BrushKeys.C2);
            // Clicking the hint jumps to the newest rows. The repaint done by the FirstIndex
            // setter collapses the hint when the window reaches the end.
            Tipborder.PreviewMouseDown += (sender, e) =>
            {
                lock (_sync)
                {
                    FirstIndex = BigDataList.Count - RowCount;
                }
            };


            _showExchangeTime = ModuleHost.Product.Version.IsInfobarExchangeTimeZoneVisible;

            IsVisibleChanged += DefaultLayout_IsVisibleChanged;
        }

        private void OnSizeChanged()
        {
            // Zero size (for example while hidden) would give no rows, so the current layout and
            // data are kept.
            if (ActualHeight == 0 || ActualWidth == 0)
            {
                return;
            }
            ResizeCloumnHeight();
            ResizeColumnWidth();
            InitDataTable();

            // Example: the view grows from 10 to 20 rows with only 15 cached, so the cache is
            // reloaded. Otherwise the window is pinned to the newest rows.
            if (RowCount > PreRowCount && GetBigDataListCount() < RowCount)
            {
                RequestAllStart();
            }
            else
            {
                FirstIndex = GetBigDataListCount() - RowCount;
            }
            PreRowCount = RowCount;
        }

        /// <summary>
        /// 初始化数据集
        /// </summary>
        private void InitDataTable()
        {
            // New rows are filled with empty typed values rather than left as DBNull, so the
            // bindings and converters always receive the column's value type.
            while (_data_table.Rows.Count < RowCount)
            {
                _data_table.Rows.Add();
                DataRow dr = _data_table.Rows[_data_table.Rows.Count - 1];
                dr[DEAL_TIME] = new TradeHistoryRowValue("", "", null, ThickNessHelper.zero);
                dr[PRICE] = new TradeHistoryItemDataValue("");
                dr[COUNT] = new TradeHistoryItemDataValue("");
                dr[RISE] = new TradeHistoryItemDataValue("");
                dr[PROPERTY] = new TradeHistoryItemDataValue("");
            }

            // Surplus rows are dropped from the end. ShowDataToView rewrites the remaining rows'
            // contents.
            while (_data_table.Rows.Count > RowCount)
            {
                _data_table.Rows.RemoveAt(_data_table.Rows.Count - 1);
            }
        }

        public void InitDataGrid()
        {
            _data_grid.IsReadOnly = true;
            _data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            // With a DataTable view as source, one column is generated per DataColumn. The
            // AutoGeneratingColumn handler below replaces each generated column with a custom one.
            _data_grid.AutoGenerateColumns = true;
            _data_grid.SelectionMode = DataGridSelectionMode.Single;
            _data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            _data_grid.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _data_grid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _data_grid.CanUserSortColumns = false;
            _data_grid.MouseDoubleClick += (sender, e) =>
            {
                new KeyboardElfResultCastArgs().new_security = Security;
                ModuleHost.Product.MainWidget.GotoPage(PageNames.TradeDetailPage);
            };

            _data_grid.AutoGeneratingColumn += (sender, e) =>
            {
                // Every generated column comes from a DataColumn created from _column_configs at
                // the end of this method, so this lookup finds a config.
                column_config column_c = _column_configs.FirstOrDefault(item => item.name == e.PropertyName);

                DataGridTextColumn col_def = new DataGridTextColumn();

                Style cell_style = UI.Theme.MakeCellStyleCopy();
                Style element_style = new Style(typeof(TextBlock));
                element_style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

                Binding paneBind = new Binding(e.PropertyName);
                col_def.Binding = paneBind;

                System.Windows.Controls.Primitives.DataGridColumnHeader HeaderTemplate = new System.Windows.Controls.Primitives.DataGridColumnHeader();
                HeaderTemplate.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
                HeaderTemplate.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 1));
                HeaderTemplate.Content = e.PropertyName;


                col_def.Header = HeaderTemplate;

                // The time column gets a template column instead, and the text column built so far
                // is discarded.
                if (e.PropertyName == DEAL_TIME)
                {
                    BindTemplateColumnWithTime(e, column_c.width);
                    return;
                }
                if (e.PropertyName == COUNT)
                {
                    element_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                }
                else
                {
                    element_style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                }

                element_style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 0, 6, 0)));
                Binding foreBind = new Binding(e.PropertyName);
                // The cell foreground is bound to the cell's own value object through the
                // converter, so each value can carry its own colour.
                var t_convert = new transaction_color_convert();
                foreBind.Converter = t_convert;
                t_convert.type_id = 0;
                if (e.PropertyName != DEAL_TIME)
                {
                    cell_style.Setters.Add(new Setter(Control.ForegroundProperty, foreBind));
                }
                col_def.Width = column_c.width;
                col_def.CellStyle = cell_style;
                col_def.ElementStyle = element_style;
                e.Column = col_def;
            };

            // Clears the selection when focus leaves, so no row stays highlighted.
            _data_grid.LostFocus += (sender, e) =>
            {
                if (_data_grid.Items.Count > 0 && _data_grid.SelectedIndex >= 0)
                    _data_grid.SelectedIndex = -1;
            };
            _data_grid.PreviewKeyDown += GridKeyDown;
            _data_grid.PreviewMouseWheel += OnMouseWheel;

            // The time column holds TradeHistoryRowValue and the others hold
            // TradeHistoryItemDataValue, matching the placeholders in InitDataTable and
            // insert_to_dr.
            foreach (column_config column in _column_configs)
            {
                if (column.name.Equals(DEAL_TIME))
                {
                    _data_table.Columns.Add(new DataColumn(column.name, typeof(TradeHistoryRowValue)));
                    continue;
                }
                _data_table.Columns.Add(new DataColumn(column.name, typeof(TradeHistoryItemDataValue)));
            }
            // Binding only after the columns exist lets auto-generation see all five columns.
            _data_grid.ItemsSource = _data_table.DefaultView;
        }

        private void GridKeyDown(object sender, KeyEventArgs e)
        {
            // Left and Right are swallowed so they do not move between cells.
            if (e.Key == Key.Left || e.Key == Key.Right)
            {
                e.Handled = true;
            }
            // PageUp and PageDown move by the number of grid rows, which equals RowCount, and are
            // marked handled so the grid does not also page on its own.
            if (e.Key == Key.PageUp)
            {
                if (!IsKeyOrPageUp)
                {
                    DoKeyUp(_data_grid.Items.Count);
                }
                e.Handled = true;
            }
            else
            if (e.Key == Key.PageDown)
            {
                DoKeyDown(_data_grid.Items.Count);
                e.Handled = true;
            }
            else if (e.Key == Key.Up)
            {
                if (!IsKeyOrPageUp)
                {
                    DoKeyUp(1);
                }
            }
            else if (e.Key == Key.Down)
            {
                DoKeyDown(1);
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Each wheel notch moves one row in the wheel's direction, using the same paths as the
            // Up and Down keys.
            int key = e.Delta < 0 ? (int)Key.Down : (int)Key.Up;
            int offset = 1;
            // With no selection, the first row is selected and focused so that the key handlers
            // have a position to move from.
            if (_data_grid.SelectedIndex < 0)
            {
                _data_grid.SelectedIndex = 0;
                _data_grid.Focus();
            }
            // With a single visible row, offset becomes 0, so the wheel does not move the view.
            if (offset >= RowCount)
            {
                offset = RowCount - 1;
            }

            if (key == (int)Key.Up && !IsKeyOrPageUp)
            {
                DoKeyUp(offset);
            }
            else if (key == (int)Key.Down)
            {
                DoKeyDown(offset);
            }
        }

        private async void DoKeyUp(int count)
        {
            // There are three cases. If the selection can move up by count inside the view, only
            // the selection moves. If the view is at the top of the cache, older trades are
            // requested. Otherwise the selection goes to 0 and the window moves up by count,
            // clamped at 0.
            if (_data_grid.SelectedIndex > count - 1)
            {
                var value = _data_grid.SelectedIndex - count;
                if (value < 0 || value > _data_grid.Items.Count - 1)
                {
                    return;
                }
                _data_grid.SelectedIndex = value;
            }
            else
            if (_data_grid.SelectedIndex == 0 && FirstIndex == 0)
            {
                // No request is made unless the last visible row shows a time and the cache holds
                // data. Both indicate that the view is already full.
                if (_data_table.Rows[RowCount - 1][DEAL_TIME].ToString() == "") return;
                if (GetBigDataListCount() <= 0) return;
                IsKeyOrPageUp = true;
                DateTime big_start_time;
                lock (_sync)
                {
                    big_start_time = BigDataList[FirstIndex].Key;
                }

                // Requests Items.Count + 2 trades relative to the oldest cached trade time. The
                // reply object is built on the thread pool to keep parsing off the UI thread.
                var rsp_v2 = await Sdk.NewProtocol.DataCenter.RequestTradeHistoryV2(_security, big_start_time, _data_grid.Items.Count + 2, TradeFields);
                var rsp = await Task.Run(() => new TradeHistoryReplyData(rsp_v2));

                // A reply for a security that was replaced during the await is dropped.
                if (!rsp.Code.Equals(_security))
                    return;
                // Recorded so that DoHistoryData can tell whether this reply filled the request
                // when trimming.
                RequestCount = _data_grid.Items.Count + 2;
                DoHistoryData(rsp, KeyAction.KeyUp);
            }
            else
            {
                _data_grid.SelectedIndex = 0;
                // The FirstIndex setter clamps at 0, so a large count stops at the oldest cached
                // trade.
                FirstIndex -= count;
            }
        }

        /// <summary>
        /// 向下滚动N行数据  
        /// </summary>
        /// <param name="count"></param>
        private void DoKeyDown(int count)
        {
            // If the selection stays below RowCount, only the selection moves. Otherwise the
            // window shifts down by count. Example: with 20 rows, the selection at 19 and count 1,
            // FirstIndex grows by 1, and at the newest window the clamp leaves it unchanged.
            if (_data_grid.SelectedIndex + count < RowCount)
            {
                var value = _data_grid.SelectedIndex + count;
                if (value < 0 || value > _data_grid.Items.Count - 1)
                {
                    return;
                }
                _data_grid.SelectedIndex = value;
            }
            else
            {
                FirstIndex += count;
            }
        }
    }
}
