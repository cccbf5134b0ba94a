/*
 * Keeps every notification in one list and shows part of it in a DataGrid whose DataTable holds
 * exactly as many rows as fit on screen. The list holds the history from NotificationManager plus
 * each one raised later through its NotifyIncomeFirst event. The grid's own scroll bar is hidden.
 * A ScrollBar bound to L_Manger drives FirstIndex, and each set of FirstIndex clamps the start and
 * rewrites the table rows through ShowDataToView. Selecting a row maps its ID cell back to the
 * stored model and shows that notification as indented JSON. The constructor runs InitDataGrid
 * before InitHistoryData so the columns and scroll bindings exist, and Dispose drops the static
 * event subscription.
 */
using Weldalio.Sdk;
using Weldalio.UI.Controls;
using Weldalio.Util;
using GroupNotifyData = Weldalio.Context.Misc.GroupNotifyData;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace Weldalio.Common
{
    public partial class NotificationCapturePage : Border, IDisposable
    {
        /// <summary>
        /// Index in _allListModel of the item shown in the top grid row; setting it clamps the
        /// value and repaints the table while holding _sync.
        /// </summary>
        private int FirstIndex
        {
            get { return _FirstIndex; }
            set
            {
                lock (_sync)
                {
                    List<NotificationModel> list = _allListModel;
                    // Clamps to 0..Count-ViewRowCount: with 25 items and 10 visible rows a request
                    // of 20 becomes 15; with 5 items and 10 rows Min(20,-5) is -5, raised to 0.
                    _FirstIndex = Math.Max(0, Math.Min(value, list.Count - ViewRowCount));
                    this.ShowDataToView(_FirstIndex, list);
                }
            }
        }

        public NotificationCapturePage()
        {
            InitializeComponent();

            InitDataGrid();
            InitHistoryData();

            Start();
        }

        #region 属性
        /// <summary>
        /// Counter behind NotificationModel.Id; it is incremented before use, so the first id
        /// handed out is 1.
        /// </summary>
        private int _modelId = 0;

        // 当前第一行的索引
        private int _FirstIndex = 0;

        // 当前表格可见行数
        private int ViewRowCount = 0;
        //表中数据
        private DataTable _dtTablePackage = new DataTable();

        //所有包
        private List<NotificationModel> _allListModel = new List<NotificationModel>();

        /// <summary>
        /// Guards the FirstIndex setter's read of the list together with the table repaint.
        /// </summary>
        private object _sync = new object();

        /// <summary>
        /// Binding source for L_ScrollBar (see InitDataGrid); its value, maximum and viewport_size
        /// are what the scrolling code reads and writes.
        /// </summary>
        private readonly MonitorScrollBarManger L_Manger = new MonitorScrollBarManger();

        /// <summary>
        /// Maps NotifyData.Type to the label in the 类型 column; ConvertNotifyTypeToName gives "--"
        /// for any key not listed here.
        /// </summary>
        private Dictionary<int, string> _dicTypeName = new Dictionary<int, string>()
        {
            {0,"远航推送"},
            {1,"新股提醒"},
            {2,"自选公告"},
            {3,"每日必读"},
            {4,"花口令"},
            {5,"策略选股"},
            {6,"股票预警"},
            {7,"实时解盘"},
            {8,"期货资讯推送"},
            {9,"期货公司公告"}
   

        };
        #endregion

        /// <summary>
        /// Recomputes how many rows fit whenever the grid resizes and grows or shrinks the
        /// DataTable to exactly that count, because ShowDataToView indexes Rows[0..ViewRowCount-1].
        /// </summary>
        private void _dtGridList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //row height
            const double headerHeight = 23;
            // 23 matches the header Height set in InitDataGrid. A new height of 253 leaves 230,
            // and with 23-pixel rows that gives 10 visible rows. Before any row has been realised,
            // the header height is used as the row height.
            double contentHeight = e.NewSize.Height - headerHeight;

            DataGridRow firstRow = this.GetFirstVisualChild<DataGridRow>();
            double rowHeight = firstRow == null ? headerHeight : firstRow.ActualHeight;

            this.ViewRowCount = Math.Max(0, (int)(contentHeight / rowHeight));

            while (_dtTablePackage.Rows.Count < this.ViewRowCount)
            {
                _dtTablePackage.Rows.Add();
            }

            while (_dtTablePackage.Rows.Count > this.ViewRowCount)
            {
                _dtTablePackage.Rows.RemoveAt(_dtTablePackage.Rows.Count - 1);
            }

            // viewport_size is bound to the ScrollBar's ViewportSize in InitDataGrid, so the thumb
            // follows the page size.
            L_Manger.viewport_size = this.ViewRowCount;

            // Re-clamp the first row for the new page size and repaint the resized table.
            this.FirstIndex = this.FirstIndex;
        }

        /// <summary>
        /// Runs for each live notification, and a null payload is dropped before it takes an id.
        /// The item is appended and the scroll maximum grows to the new count. The view then
        /// follows to the end when the bar sat at its maximum, or else moves to the last page
        /// through FirstIndex.
        /// </summary>
        private void OnNotifyIncomeFirst(object sender, NotifyIncomeArgs e)
        {
            if (e.data == null)
            {
                return;
            }

            // Interlocked keeps ids unique and rising across history and live items; the id is
            // written into the ID cell and is how GetCurrentSelectedPack finds the model again.
            int id = Interlocked.Increment(ref _modelId);
            _allListModel.Add(new NotificationModel
            {
                Id = id,
                Data = e.data
            });

            // true：之前已经在最后一行，false：之前不是在最后一行
            bool isOnLastRow = (int)L_Manger.value == (int)L_Manger.maximum;

            // 不管在哪的情况下，都增加最大值
            L_Manger.maximum = _allListModel.Count;

            if (isOnLastRow)
            {

                //正好处于最后一页时, 再改变FirstIndex时,不会引发ValueChanged事件
                if (this.FirstIndex == L_Manger.maximum)
                {
                    // The setter clamps this to the last full page: with 25 items and 10 visible
                    // rows, setting 25 yields FirstIndex 15.
                    this.FirstIndex = (int)L_Manger.maximum;
                }

                // 如果原先处于最后一行，则不管有没有更多的缓存包，都滚动到最后行
                L_Manger.value = L_Manger.maximum;
            }
            else
            {
                // 如果原先不是处于最后一行，则不管当前有没有可滚动，都让FirstIndex = maximum; 手动Refresh一次
                this.FirstIndex = (int)L_Manger.maximum;
            }
        }

        private void OnDataGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Cleared first, so a blank row or an id with no matching model leaves the detail box
            // empty.
            _tbResponseResult.Text = "";

            NotificationModel selectedAsset = this.GetCurrentSelectedPack();
            if (selectedAsset == null || selectedAsset.Data == null)
            {
                return;
            }

            string jsonString = this.GetPackJsonString(selectedAsset);

            _tbResponseResult.Text = jsonString;
        }

        private void InitDataGrid()
        {
            //table
            _dtTablePackage.Columns.Add("ID");
            _dtTablePackage.Columns.Add("类型");
            _dtTablePackage.Columns.Add("标题");
            _dtTablePackage.Columns.Add("创建时间");

            //grid
            _dtGridList.AutoGeneratingColumn += (sender, e) =>
            {
                // Height 23 is the same value _dtGridList_SizeChanged subtracts before counting
                // rows, so changing one needs the other changed too.
                DataGridColumnHeader header = new DataGridColumnHeader()
                {
                    Content = e.PropertyName,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height = 23
                };

                DataGridTextColumn textColumn = new DataGridTextColumn()
                {
                    Binding = new Binding(e.PropertyName),
                    Header = header
                };

                Style blockStyle = new Style(typeof(TextBlock));
                blockStyle.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(6, 2, 6, 2)));
                // Fixed width and alignment per column name; a column not named here keeps its
                // default width and gets only the padding.
                switch (e.PropertyName)
                {
                    case "ID":
                        textColumn.Width = 50;
                        blockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "类型":
                        textColumn.Width = 100;
                        blockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                    case "标题":
                        textColumn.Width = 220;
                        blockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));
                        break;
                    case "创建时间":
                        textColumn.Width = 130;
                        blockStyle.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
                        break;
                }
                textColumn.ElementStyle = blockStyle;

                e.Column = textColumn;
            };

            _dtGridList.CanUserSortColumns = false;
            _dtGridList.IsReadOnly = true;
            // The DataTable only ever holds the visible rows, so the grid itself has nothing to
            // scroll; L_ScrollBar moves the window instead.
            _dtGridList.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            _dtGridList.ItemsSource = _dtTablePackage.DefaultView;
            _dtGridList.SizeChanged += _dtGridList_SizeChanged;

            // Single selection so SelectedItem is the one row GetCurrentSelectedPack reads.
            _dtGridList.SelectionMode = DataGridSelectionMode.Single;
            _dtGridList.SelectionChanged += OnDataGridSelectionChanged;

            // Prior & Next PAGE
            _dtGridList.PreviewKeyDown += (sender, e) =>
            {
                // 往前一行，前一页
                if (e.Key == Key.Up && _dtGridList.SelectedIndex == 0)
                {
                    // At the top row, Up moves the window back one item through L_Manger; Handled
                    // stops the grid's own key handling from running as well.
                    L_Manger.prior(1);
                    e.Handled = true;
                    return;
                }

                // 往后一行，后一页
                if (e.Key == Key.Down && _dtGridList.SelectedIndex == ViewRowCount - 1)
                {
                    // Likewise, Down on the bottom visible row moves the window forward one item.
                    L_Manger.next(1);
                    e.Handled = true;
                }
            };

            // scroll
            L_ScrollBar.DataContext = L_Manger;
            L_ScrollBar.Orientation = Orientation.Vertical;
            L_ScrollBar.SmallChange = 1;
            Binding bind_ = null;

            bind_ = new Binding("visibility");
            L_ScrollBar.SetBinding(ScrollBar.VisibilityProperty, bind_);

            bind_ = new Binding("value");
            // TwoWay so dragging the bar writes back into L_Manger.value.
            bind_.Mode = BindingMode.TwoWay;
            L_ScrollBar.SetBinding(ScrollBar.ValueProperty, bind_);

            bind_ = new Binding("viewport_size");
            L_ScrollBar.SetBinding(ScrollBar.ViewportSizeProperty, bind_);

            bind_ = new Binding("maximum");
            L_ScrollBar.SetBinding(ScrollBar.MaximumProperty, bind_);

            L_ScrollBar.ValueChanged += (sender, e) =>
            {
                // Changes of the bar's value arrive here and move the window; values past
                // Count-ViewRowCount are pulled back to the last page by the setter.
                this.FirstIndex = (int)e.NewValue;
            };
        }

        // 绑定数据
        private void InitHistoryData()
        {
            // Loads every stored item group by group and skips null or empty groups, then applies
            // the same end-of-list scroll logic as OnNotifyIncomeFirst. It runs in the constructor
            // before any SizeChanged, so ViewRowCount is 0 and the table has no rows. FirstIndex
            // may then end as high as Count, and ShowDataToView returns early. The first resize
            // re-clamps it to the last page.
            foreach (GroupNotifyData group in NotificationManager.Current.ListDataList)
            {
                var list = group.DataList;
                // section null
                if (list == null || !list.Any())
                {
                    continue;
                }

                foreach (NotifyData pack in list)
                {
                    int id = Interlocked.Increment(ref _modelId);
                    _allListModel.Add(new NotificationModel
                    {
                        Id = id,
                        Data = pack
                    });
                }
            }

            // true：之前已经在最后一行，false：之前不是在最后一行
            bool isOnLastRow = (int)L_Manger.value == (int)L_Manger.maximum;

            // 不管在哪的情况下，都增加最大值
            L_Manger.maximum = _allListModel.Count;

            if (isOnLastRow)
            {

                //正好处于最后一页时, 再改变FirstIndex时,不会引发ValueChanged事件
                if (this.FirstIndex == L_Manger.maximum)
                {
                    this.FirstIndex = (int)L_Manger.maximum;
                }

                // 如果原先处于最后一行，则不管有没有更多的缓存包，都滚动到最后行
                L_Manger.value = L_Manger.maximum;
            }
            else
            {
                // 如果原先不是处于最后一行，则不管当前有没有可滚动，都让FirstIndex = maximum; 手动Refresh一次
                this.FirstIndex = (int)L_Manger.maximum;
            }
        }

        private void Start()
        {
            // Stop first so a repeated Start cannot attach the handler twice; removing a handler
            // that is not attached does nothing.
            this.Stop();
            // The event is static, so it keeps this page reachable until Stop runs, which Dispose
            // does.
            NotificationManager.NotifyIncomeFirst += OnNotifyIncomeFirst;
        }

        private void Stop()
        {
            NotificationManager.NotifyIncomeFirst -= OnNotifyIncomeFirst;
        }

        // 显示数据
        private void ShowDataToView(int CacheIndex, List<NotificationModel> packs)
        {
            if (_dtTablePackage.Rows.Count <= 0)
            {
                return;
            }

            int count = packs.Count;
            for (int viewIndex = 0; viewIndex < ViewRowCount; ++viewIndex)
            {
                DataRow row = _dtTablePackage.Rows[viewIndex];
                if (viewIndex + CacheIndex < count)
                {
                    var pack = packs[viewIndex + CacheIndex];
                    row["ID"] = pack.Id.ToString();
                    // Type goes through ConvertNotifyTypeToName, where a null Data or unknown type
                    // gives "--".
                    row["类型"] = this.ConvertNotifyTypeToName(pack.Data?.Type);
                    row["标题"] = pack.Data?.Title;
                    row["创建时间"] = pack.Data?.BuildTime;
                }
                else
                {
                    row["ID"] = "";
                    row["类型"] = "";
                    row["标题"] = "";
                    row["创建时间"] = "";
                }
            }
        }

        /// <summary>
        /// Maps the selected grid row back to its model via the ID cell. Blank rows carry "" there,
        /// so TryParse fails and null is returned. Find scans the whole list.
        /// </summary>
        private NotificationModel GetCurrentSelectedPack()
        {
            if (_dtGridList.SelectedIndex < 0)
            {
                return null;
            }

            DataRowView rowView = _dtGridList.SelectedItem as DataRowView;
            DataRow row = rowView == null ? null : rowView.Row;

            int id;
            if (row == null || !int.TryParse(row?["ID"].ToString(), out id))
            {
                return null;
            }

            return this._allListModel.Find(r => r.Id == id);
        }

        private string GetPackJsonString(NotificationModel pack)
        {
            if (pack == null || pack.Data == null)
            {
                return null;
            }

            // Serialises the payload, then re-parses it as a JObject so JObject.ToString gives
            // Newtonsoft's indented layout; if the re-parse yields null the raw serialised text is
            // returned.
            string jsonString = JsonHelper.SerializeObjectByModel(pack.Data);
            JObject jObject = JsonHelper.GetJObjectByString(jsonString);
            if (jObject != null)
            {
                jsonString = jObject.ToString();
            }

            return jsonString;
        }

        // 根据type转换成对应的名字
        private string ConvertNotifyTypeToName(int? type)
        {
            // A null type and a type missing from _dicTypeName both give "--"; 4 gives "花口令", 12
            // gives "--".
            string typeName = "--";
            if (type.HasValue && type.HasValue)
            {
                if (!this._dicTypeName.TryGetValue(type.Value, out typeName))
                {
                    // TryGetValue sets typeName to null on a miss, so the fallback has to be
                    // written again.
                    typeName = "--";
                }
            }
            return typeName;
        }

        private void _dpList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Wheel up moves the window back three items, wheel down forward three.
            if (e.Delta > 0)
            {
                L_Manger.prior(3);
            }
            else if (e.Delta < 0)
            {
                L_Manger.next(3);
            }

            // When value equals actual_maximum after the move, the event is left unhandled and
            // keeps routing to ancestors; otherwise it is consumed here.
            if (L_Manger.value == L_Manger.actual_maximum)
            {
                return;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Unsubscribes from the static event; without this call the page stays attached to
        /// NotificationManager.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>
    /// Pairs a notification with the sequential id shown in the ID column; that id is the only link
    /// from a grid row back to its data.
    /// </summary>
    internal class NotificationModel
    {
        public int Id
        {
            get;
            set;
        }

        public NotifyData Data
        {
            get;
            set;
        }
    }
}
