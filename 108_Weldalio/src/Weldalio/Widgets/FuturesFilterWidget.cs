using Weldalio.Core;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using NewProtocol = Weldalio.Sdk.NewProtocol;

namespace Weldalio.Widgets
{
    /// <summary>
    /// The futures big-trade filter window's widget (FuturesDetailFilter): a contract search box
    /// whose results are BigTransactionFilterKeyboardElfItem rows, and a sortable grid of the
    /// contract's trades between the start and end times whose volume reaches the big-trade
    /// threshold of BigTransactionThresholdSetting.
    /// </summary>
    public class FuturesFilterWidget : Widget, ISecuritySettable, Weldalio.Common.IFutureDetailFilter, Weldalio.Sdk.IFutureDetailFilter
    {
        /// <summary>
        /// One big trade as the grid shows it.
        /// </summary>
        public class FilterRow
        {
            public DateTime time { get; set; }
            public double latest { get; set; }
            public double volume { get; set; }
            public double position_increase { get; set; }
        }

        // Trades asked for each request while walking back from the end time to the start time.
        private const int PageSize = 1000;
        private static readonly QuoteField[] TradeFields = new[]
        {
            QuoteFields.date_time,
            QuoteFields.latest,
            QuoteFields.latest_transaction_volume,
            QuoteFields.position_increase,
        };

        private readonly TextBox _search_box = new TextBox() { Width = 200, Margin = new Thickness(4) };
        private readonly ListBox _option_listbox = new ListBox() { Width = 200, MaxHeight = 200 };
        private readonly Popup _option_popup = new Popup() { StaysOpen = false, Placement = PlacementMode.Bottom };
        private readonly TextBlock _range_text = new TextBlock() { Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
        private readonly DataGrid _data_grid = new DataGrid()
        {
            AutoGenerateColumns = false,
            IsReadOnly = true,
            CanUserSortColumns = true,
            SelectionMode = DataGridSelectionMode.Single,
            HeadersVisibility = DataGridHeadersVisibility.Column,
        };
        private readonly ObservableCollection<FilterRow> _rows = new ObservableCollection<FilterRow>();
        private List<TradeHistroyDataItem> _trades = new List<TradeHistroyDataItem>();
        private Security _security;
        private DateTime _start_time = DateTime.Today;
        private DateTime _end_time = DateTime.Today.AddDays(1);
        // Counts the loads, so that the reply of a superseded load is dropped.
        private int _load_version;

        public FuturesFilterWidget(ViewableModule parent_module) : base(parent_module)
        {
            _option_popup.PlacementTarget = _search_box;
            _option_popup.Child = _option_listbox;
            _search_box.TextChanged += (sender, e) => QueryOptions(_search_box.Text);

            AddColumn("时间", nameof(FilterRow.time), "HH:mm:ss");
            AddColumn("价格", nameof(FilterRow.latest), null);
            AddColumn("现手", nameof(FilterRow.volume), null);
            AddColumn("增仓", nameof(FilterRow.position_increase), null);
            _data_grid.ItemsSource = _rows;

            DockPanel top_panel = new DockPanel() { LastChildFill = true };
            DockPanel.SetDock(_search_box, Dock.Left);
            top_panel.Children.Add(_search_box);
            top_panel.Children.Add(_range_text);
            top_panel.Children.Add(_option_popup);

            DockPanel root = new DockPanel();
            DockPanel.SetDock(top_panel, Dock.Top);
            root.Children.Add(top_panel);
            root.Children.Add(_data_grid);
            Child = root;

            // The singleton holds the handler only while the widget is loaded, so a closed widget
            // can be collected; the rows are refilled on load for a change made in between.
            Loaded += (sender, e) =>
            {
                BigTransactionThresholdSetting.SingletonThresholdSetting.ThresholdValueChanged -= OnThresholdValueChanged;
                BigTransactionThresholdSetting.SingletonThresholdSetting.ThresholdValueChanged += OnThresholdValueChanged;
                FillRows();
            };
            Unloaded += (sender, e) => BigTransactionThresholdSetting.SingletonThresholdSetting.ThresholdValueChanged -= OnThresholdValueChanged;
            ShowRange();
        }

        public Security Security
        {
            get { return _security; }
            set
            {
                _security = value;
                _search_box.Text = value?.Code.ToString();
                _option_popup.IsOpen = false;
                LoadTrades();
            }
        }

        public void SetTimeSliderValue(DateTime startDate, DateTime endDate)
        {
            _start_time = startDate;
            _end_time = endDate;
            ShowRange();
            LoadTrades();
        }

        public void ResetDataGridHeaderSortState()
        {
            foreach (DataGridColumn column in _data_grid.Columns)
            {
                column.SortDirection = null;
            }
            CollectionViewSource.GetDefaultView(_data_grid.ItemsSource)?.SortDescriptions.Clear();
        }

        public void on_result_item_click(BigTransactionFilterKeyboardElfItem item)
        {
            Security = new Security(item.code_item.market_str, item.code_item.code);
        }

        private void AddColumn(string header, string path, string format)
        {
            _data_grid.Columns.Add(new DataGridTextColumn()
            {
                Header = header,
                Binding = new Binding(path) { StringFormat = format },
                SortMemberPath = path,
                Width = new DataGridLength(1, DataGridLengthUnitType.Star),
            });
        }

        private void ShowRange()
        {
            _range_text.Text = _start_time.ToString("yyyy-MM-dd HH:mm") + " - " + _end_time.ToString("yyyy-MM-dd HH:mm");
        }

        private async void QueryOptions(string query_key)
        {
            if (string.IsNullOrWhiteSpace(query_key) || query_key == _security?.Code.ToString())
            {
                _option_popup.IsOpen = false;
                return;
            }
            var reply = new CodeListReplyData(await NewProtocol.DataCenter.RequestQuerySecuritiesV2(query_key));
            if (query_key != _search_box.Text)
            {
                return;
            }
            _option_listbox.Items.Clear();
            foreach (var code_item in reply.data)
            {
                _option_listbox.Items.Add(new BigTransactionFilterKeyboardElfItem(this) { code_item = code_item });
            }
            _option_popup.IsOpen = _option_listbox.Items.Count > 0;
        }

        /// <summary>
        /// Walks back from the end time a page at a time until a trade before the start time, or
        /// no older trade, comes back; keeps the trades inside the range.
        /// </summary>
        private async void LoadTrades()
        {
            int version = ++_load_version;
            Security security = _security;
            _trades = new List<TradeHistroyDataItem>();
            FillRows();
            if (security == null)
            {
                return;
            }
            List<TradeHistroyDataItem> trades = new List<TradeHistroyDataItem>();
            DateTime end = _end_time;
            while (true)
            {
                var rsp = await NewProtocol.DataCenter.RequestTradeHistoryV2(security, end, PageSize, TradeFields);
                TradeHistoryReplyData reply = await Task.Run(() => new TradeHistoryReplyData(rsp));
                if (version != _load_version)
                {
                    return;
                }
                List<TradeHistroyDataItem> page = reply.data.Where(it => it.date_time <= end).ToList();
                trades.InsertRange(0, page.Where(it => it.date_time >= _start_time && it.date_time < end));
                if (page.Count == 0 || page[0].date_time < _start_time || page[0].date_time >= end)
                {
                    break;
                }
                end = page[0].date_time;
            }
            _trades = trades;
            FillRows();
        }

        private void OnThresholdValueChanged() => Dispatcher.Invoke(FillRows);

        /// <summary>
        /// A trade is big when its volume reaches the threshold; a trade with no volume is dropped.
        /// </summary>
        private void FillRows()
        {
            double threshold = BigTransactionThresholdSetting.SingletonThresholdSetting.GetThresholdValue();
            _rows.Clear();
            foreach (var trade in _trades)
            {
                double volume = Value(trade, QuoteFields.latest_transaction_volume);
                if (double.IsNaN(volume) || volume < threshold)
                {
                    continue;
                }
                _rows.Add(new FilterRow()
                {
                    time = trade.date_time,
                    latest = Value(trade, QuoteFields.latest),
                    volume = volume,
                    position_increase = Value(trade, QuoteFields.position_increase),
                });
            }
        }

        private static double Value(TradeHistroyDataItem trade, QuoteField field)
        {
            FieldValue value;
            return trade.values.TryGetValue(field, out value) ? value.ValueAsDouble() : double.NaN;
        }
    }
}
