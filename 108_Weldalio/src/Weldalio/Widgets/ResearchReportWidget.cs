/*
 * Shows research reports for the current Security in a read-only DataGrid and also exports them as
 * plugin context. Reports arrive in pages from NewsCenter.RequestReport. StartDataFeed or a
 * Security change asks for the newest page. Scrolling to the top refreshes, at most once per 15
 * seconds. Scrolling to the bottom loads the next page, using the offset from the last reply. Each
 * reply is merged into listData on the UI dispatcher. SecondDealData then rebuilds the seven
 * template columns and the rows, and resizeForRR hides and widens columns to fit the grid's width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using Weldalio.Context;
using Weldalio.Sdk;
using Weldalio.Sdk.Apm;
using Weldalio.Core;
using Weldalio.Sdk.ModuleModel;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using System.Reflection;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;

namespace Weldalio.Widgets
{
    public class ResearchReportWidget : Widget, ISecuritySettable, IClawContext
    {
        private Grid grid;
        private string _componentId;
        public string ComponentName { get; set; }
        /// <summary>
        /// Generated lazily on first read and kept afterwards, so every context export from this
        /// instance reports the same id.
        /// </summary>
        public string ComponentId
        {
            get
            {
                if (_componentId == null)
                {
                    _componentId = Guid.NewGuid().ToString();
                }
                return _componentId;
            }
        }
        private DataGrid datagrid;
        private List<DataHeader> HeadList;
        /// <summary>
        /// Raw report items from every page loaded since the last refresh. A refresh reply replaces
        /// the list and a load-more reply appends to it, both inside the dispatcher callback in
        /// RequestNewsAsync.
        /// </summary>
        public List<ResearchReportDataItem> listData { get; set; }
        public double totalLength = 0;
        /// <summary>
        /// Last ActualWidth of the grid, read by resizeForRR.
        /// </summary>
        public double currentLength = 0;
        private Image tI;

        /// <summary>
        /// Builds a dictionary with a fixed component label and ComponentId, plus a Data list
        /// holding one dictionary per loaded report. Some keys are English and others are Chinese
        /// labels. When no reports are loaded, the Data key is absent rather than empty.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            Dictionary<string, object> dictionaryContext = new Dictionary<string, object>
            {
                { "ComponentName", "研报" },
                { "ComponentId", this.ComponentId },
            };

            if (this.listData == null || !this.listData.Any())
            {
                return dictionaryContext;
            }

            List<Dictionary<string, object>> listReportContext = new List<Dictionary<string, object>>();
            foreach (ResearchReportDataItem item in this.listData)
            {
                Dictionary<string, object> dicDetail = new Dictionary<string, object>();

                // Null or empty fields are left out of a report's dictionary instead of being
                // written as empty values.
                if (!string.IsNullOrEmpty(item.Time))
                {
                    dicDetail["Time"] = item.Time;
                }

                if (!string.IsNullOrEmpty(item.Title))
                {
                    dicDetail["Title"] = item.Title;
                }

                if (!string.IsNullOrEmpty(item.Url))
                {
                    dicDetail["Url"] = item.Url;
                }

                if (!string.IsNullOrEmpty(item.AbstractInfo))
                {
                    dicDetail["AbstractInfo"] = item.AbstractInfo;
                }

                if (!string.IsNullOrEmpty(item.Org))
                {
                    dicDetail["研究机构"] = item.Org;
                }

                if (!string.IsNullOrEmpty(item.Researcher))
                {
                    dicDetail["研究员"] = item.Researcher;
                }

                if (!string.IsNullOrEmpty(item.Honor))
                {
                    dicDetail["研究员荣誉"] = item.Honor;
                }

                if (!string.IsNullOrEmpty(item.Rating))
                {
                    dicDetail["评级"] = item.Rating;
                }

                if (!string.IsNullOrEmpty(item.RatingChange))
                {
                    dicDetail["评级变化"] = item.RatingChange;
                }

                if (!string.IsNullOrEmpty(item.Eps))
                {
                    dicDetail["预测eps"] = item.Eps;
                }

                if (!string.IsNullOrEmpty(item.Price))
                {
                    dicDetail["预期价"] = item.Price;
                }

                // Added even when every field was empty, so Data keeps one entry per item in
                // listData.
                listReportContext.Add(dicDetail);
            }
            dictionaryContext["Data"] = listReportContext;

            return dictionaryContext;
        }

        private Security _security;
        public Security Security
        {
            get => _security;
            set
            {
                _security = value;
                // While the widget is hidden, setting Security only stores the value and starts no
                // request.
                if (!this.IsVisible)
                    return;

                // An empty newsOffset and the year-1 timestamp make the next call a refresh, and
                // the 15-second throttle in RequestNewsAsync lets it through.
                this.newsOffset = "";
                this.lastRequestTime = new DateTime(1, 1, 1);
                // Cleared so rows for the previous security are not shown while the new request
                // runs; StartDataFeed clears it again through StopDataFeed.
                this.datagrid.ItemsSource = null;
                this.StartDataFeed();
            }
        }

        /// <summary>
        /// Always reports true; assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember
        {
            get { return true; }
            set { }
        }

        public UserControl CreateDefaultLayout()
        {
            // Puts datagrid into grid, then wraps grid in a UserControl with the default font
            // setup. tI is the icon passed to the researcher and rating columns, and it is sized
            // 10 x 10 here.
            setGrid();

            tI.Width = 10;
            tI.Height = 10;
            var layout = new UserControl { Content = grid };
            layout.SetDefaultFontConfig();

            return layout;
        }

        //获取列的宽度
        private double get_col_width(int count)
        {
            // Sums the MinWidth of columns 0 to count-2 and adds column 6, the date column; for
            // count 1 it returns column 0 alone. With MinWidths 360, 80, 80, 60, 250, 80 and 50
            // this gives 360, 410, 490, 570, 630, 880, 960 and 1010 for counts 1 to 8. The last
            // value equals the squeeze threshold in resizeForRR.
            double width = 0;
            for (int i = 0; i < (count == 1 ? 1 : count - 1); i++)
            {
                width += datagrid.Columns[i].MinWidth;
            }
            if (count != 1)
            {
                width += datagrid.Columns[6].MinWidth;
            }
            return width;
        }

        /// <summary>
        /// Width reserved for the vertical scroll bar in resizeForRR. It starts at 0 and becomes 14
        /// once the grid's VerticalScrollBarVisibility is Visible; nothing here sets it back to 0.
        /// </summary>
        private double scrollwidth = 0;
        /// <summary>
        /// Last squeeze level chosen by resizeForRR, which is also its return value. A wide grid
        /// does not update it, so in that case the earlier level is returned.
        /// </summary>
        private int test_count = 0;
        /// <summary>
        /// Base pixel widths by column index, each 0.5 above the MinWidth that DataGridColumnAdd
        /// gives that column. The order must match HeadList in SecondDealData.
        /// </summary>
        private List<double> list_width = new List<double> { 360.5, 80.5, 80.5, 60.5, 250.5, 80.5, 50.5 };

        /// <summary>
        /// 列宽自使用函数
        /// 根据窗口宽度使用滚动条及自动挤压的列宽子函数，主要功能为隐藏
        /// 修改列宽的方式做到自适应窗口
        /// </summary>
        /// <returns>返回一个整数，具体的值表示挤压数的大小
        /// 当返回值为-1时说明调用自子函数时还未加载完成
        /// 当返回值为-2时说明表格还没有列</returns>
        private int resizeForRR()
        {
            try
            {
                // When IsVisible is false this returns -1 and leaves widths and test_count
                // unchanged.
                if (!this.IsVisible)
                    return -1;
                // Each visible column first goes back to its base width from list_width, so widths
                // from earlier passes don't add up.
                foreach (var c in datagrid.Columns)
                {
                    if (c.Visibility == System.Windows.Visibility.Visible)
                        c.Width = new DataGridLength(list_width[datagrid.Columns.IndexOf(c)], DataGridLengthUnitType.Pixel);
                }
                //计算当前表格宽度
                double datagrid_width = datagrid.ActualWidth;
                bool is_size_to_small = false; //标记表格宽度是否过窄
                currentLength = datagrid_width;
                int count = 0; //标记当前最大隐藏数
                // This check comes after the reset loop, which does nothing when there are no
                // columns.
                if (datagrid.Columns.Count == 0)
                {
                    return -2;
                }
                // The available width is ActualWidth minus scrollwidth. At or below 1010, which
                // equals get_col_width(8), the grid counts as squeezed.
                if (currentLength - this.scrollwidth <= 1010) //挤压判定
                {
                    is_size_to_small = true;
                    //确定隐藏个数
                    //1个
                    for (int i = 1; i < 9; i++)
                    {
                        // Picks the level i where get_col_width(i) is at most the available width
                        // and get_col_width(i+1) is above it. With 600 px available, 570 <= 600 <
                        // 630 gives level 4. Below 360 px no level matches, count stays 0, and
                        // columns keep the visibility set by the previous pass.
                        double now_count = get_col_width(i);
                        double next_count = get_col_width(i + 1);
                        if (currentLength - this.scrollwidth >= now_count && currentLength - this.scrollwidth <
                            next_count)
                        {
                            count = i;
                            break;
                        }
                    }
                    // Levels map to visible column sets. Level 1 keeps only column 0; 2 adds date
                    // column 6; 3 adds 1; 4 adds 3; 5 and 6 also add 2; 7 and 8 also add eps
                    // column 4. Target price column 5 stays hidden at every level.
                    if (count == 1)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[7].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[8].Visibility = System.Windows.Visibility.Hidden;
                    }
                    //2个
                    if (count == 2)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                    }
                    //3个
                    else if (count == 3)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                    }
                    //4个
                    else if (count == 4)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                    }
                    //5个
                    else if (count == 5)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Hidden; //已去除预测eps列
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                    }
                    //6个
                    else if (count == 6)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                    }
                    //7个,去除预期价列
                    else if (count == 7)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                    }
                    //8个,去除预期价列
                    else if (count == 8)
                    {
                        datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[1].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[2].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[3].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[4].Visibility = System.Windows.Visibility.Visible;
                        datagrid.Columns[5].Visibility = System.Windows.Visibility.Hidden;
                        datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                    }
                    this.test_count = count;
                }
                else //回复挤压数
                {
                    // Wide enough: all seven columns are shown again.
                    is_size_to_small = false;
                    datagrid.Columns[0].Visibility = System.Windows.Visibility.Visible;
                    datagrid.Columns[1].Visibility = System.Windows.Visibility.Visible;
                    datagrid.Columns[2].Visibility = System.Windows.Visibility.Visible;
                    datagrid.Columns[3].Visibility = System.Windows.Visibility.Visible;
                    datagrid.Columns[4].Visibility = System.Windows.Visibility.Visible;
                    datagrid.Columns[5].Visibility = System.Windows.Visibility.Visible;
                    datagrid.Columns[6].Visibility = System.Windows.Visibility.Visible;
                }
                //得到当前所有可见列的总极限列宽度
                double sum = 0;
                //当前可见列的数量
                int current_size = 0;
                double newwidth = 0;
                // This reads the property, not whether the bar is currently drawn. It runs after
                // the threshold test, so a new scrollwidth only affects the next call.
                if (datagrid.VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
                {
                    this.scrollwidth = 14;//有滚动条，则滚动条宽度设置为14
                }
                // In the squeezed case the extra space is measured against each visible column's
                // MinWidth, otherwise against its ActualWidth.
                foreach (var c in datagrid.Columns)
                {
                    if (c.Visibility == System.Windows.Visibility.Visible)
                    {
                        sum += is_size_to_small ? c.MinWidth : c.ActualWidth;
                        current_size++;
                    }
                }
                //将剩余宽度平均分配给可见列
                if (current_size != 0)
                {
                    // The leftover width is split evenly. At level 4 with 600 px available, the
                    // visible MinWidths sum to 550, so each of the 4 columns gets (600 - 550) / 4
                    // = 12.5 px extra.
                    newwidth = (currentLength - this.scrollwidth - sum) / current_size; //当前可以伸长的宽度
                }
                foreach (var c in datagrid.Columns)
                {
                    if (c.Visibility == System.Windows.Visibility.Visible)
                    {
                        double tempc = is_size_to_small ? c.MinWidth : c.ActualWidth;
                        // New width is extra plus base minus 0.5. In the example above, the title
                        // column becomes 12.5 + 360 - 0.5 = 372 px.
                        c.Width = new DataGridLength(newwidth + tempc - 0.5, DataGridLengthUnitType.Pixel);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are reported to APM instead of propagating, and test_count is still
                // returned.
                StatisticApmCenter.Instance.GenerateWidgetApmInfo(new WidgetStatisticInfo
                {
                    WidgetName = "ResearchReportWidget",
                    Business = "resizeForRR"
                }, e);
            }
            return this.test_count;
        }

        #region datagrid
        /// <summary>
        /// Wires the grid's events and makes it read-only, with no user sorting, resizing or
        /// reordering. Loaded runs three handlers: a first resize plus the cell style,
        /// InitScrollChanged for paging, and a lookup of the template's vertical scroll bar.
        /// SizeChanged resizes on every size change.
        /// </summary>
        private void setDataGrid()
        {
            this.grid.SetResourceReference(
                               FontSizeProperty,
                              FontKeys.Smaller);

            this.datagrid.SelectionChanged += (s, e) =>
            {
                // Marked handled so the selection change does not bubble up to ancestor handlers.
                e.Handled = true;
            };
            this.datagrid.Loaded += (s3, e3) =>
            {
                this.resizeForRR();
                // The cell style is set through a resource reference, so it follows later changes
                // to that resource.
                this.datagrid.SetResourceReference(DataGrid.CellStyleProperty, "constDataGridCellFore");

            };
            this.datagrid.Loaded += this.InitScrollChanged;
            this.datagrid.SizeChanged += (s1, e1) =>
            {
                this.resizeForRR();
            };
            // With auto-generation off, columns come only from DataGridColumnAdd.
            datagrid.AutoGenerateColumns = false;
            datagrid.CanUserResizeColumns = false;
            datagrid.CanUserResizeRows = false;
            datagrid.CanUserSortColumns = false;
            datagrid.CanUserReorderColumns = false;
            datagrid.IsReadOnly = true;
            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            datagrid.Loaded += (sender, e) =>
            {
                try
                {
                    if (!this.IsVisible)
                        return;
                    // GetTemplateChild is protected, so it is reached through reflection to get
                    // the template part DG_ScrollViewer. The vertical bar found inside it is kept
                    // in scrollbar.
                    var scrObj = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(datagrid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
                    if (scrObj != null)
                        scrollbar = scrObj.Template.FindName("PART_VerticalScrollBar", scrObj) as ScrollBar;
                }
                catch (Exception ex)
                {
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo
                    {
                        WidgetName = "ResearchReportWidget",
                        Business = "setDataGrid"
                    }, ex);
                }
            };

        }

        #region “+” item

        /// <summary>
        /// 滚动条刷新
        /// </summary>
        private ScrollBar scrollbar = null;
        public void InitScrollChanged(object obj, RoutedEventArgs args)
        {
            // Detaches itself before doing anything else, so a later Loaded does not attach the
            // wheel, Scroll and command handlers a second time.
            datagrid.Loaded -= this.InitScrollChanged;

            // Expects the grid's first visual child to be a Decorator that wraps the ScrollViewer,
            // and returns quietly if the template differs.
            var brd = VisualTreeHelper.GetChild(datagrid, 0) as Decorator;

            if (brd == null)
                return;

            var scrollViewer = brd.Child as ScrollViewer;
            if (scrollViewer == null)
                return;

            scrollViewer.PreviewMouseWheel += (sender, e) =>
            {
                // A positive Delta (wheel up) at the top refreshes; a negative one near the bottom
                // loads the next page.
                if (e.Delta == 0)
                {
                    return;
                }
                HandleMouseWheel(e.Delta, scrollViewer.VerticalOffset, scrollViewer.ExtentHeight, scrollViewer.ViewportHeight);

            };

            // Found by its template part name; the Scroll handler and the command handler below
            // attach to this bar.
            var nextButton = scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer) as ScrollBar;
            nextButton.Scroll += (sender, e) =>
            {

                // Dragging or clicking the bar to either end also pages. At offset 0 it acts as an
                // upward move (3), at the end as a downward one (-3).
                if (scrollViewer.VerticalOffset == 0)
                {
                    HandleMouseWheel(3, scrollViewer.VerticalOffset, scrollViewer.ExtentHeight, scrollViewer.ViewportHeight);
                    return;
                }

                if (scrollViewer.VerticalOffset + scrollViewer.ViewportHeight >= scrollViewer.ExtentHeight)
                {
                    HandleMouseWheel(-3, scrollViewer.VerticalOffset, scrollViewer.ExtentHeight, scrollViewer.ViewportHeight);
                    return;
                }
            };

            // Catches the bar's page and line commands before they run, so arrow and track clicks
            // can trigger paging too.
            CommandManager.AddPreviewExecutedHandler(nextButton, ExcutedPageDown);
        }

        /// <summary>
        /// 根据不同情况更新数据
        /// </summary>
        /// <param name="Delta">滚轮方向</param>
        /// <param name="verticalOffset">垂直滚动条偏移量</param>
        /// <param name="ViewportHeight">视口的高度</param>
        private void HandleMouseWheel(double Delta, double verticalOffset, double ScrollableHeight, double ViewportHeight)
        {
            // Only the sign of Delta matters. Upward at offset 0 requests the newest page;
            // downward within 3 px of the end requests the page after newsOffset. Every caller
            // passes ExtentHeight as ScrollableHeight, so offset 397, viewport 100 and extent 500
            // give 397 + 100 + 3 >= 500 and load more.
            if (Math.Sign(Delta) == 0)
            {
                return;
            }
            //顶部区域或底部区域向下滚动，更新数据
            if (Delta > 0 && verticalOffset == 0)
            {
                // The returned task is not awaited; overlapping requests are blocked by
                // isRequestingNews instead.
                RequestNewsAsync("");
            }
            else if (Delta < 0 && verticalOffset + ViewportHeight + 3 >= ScrollableHeight)
            {
                RequestNewsAsync(newsOffset);
            }
        }

        private void ExcutedPageDown(object o, ExecutedRoutedEventArgs e)
        {

            // Down commands act like a downward wheel step and up commands like an upward one.
            // HandleMouseWheel still checks that the view is at the matching end. The ScrollViewer
            // is taken from the bar through get_nearest_parent_with_type.
            if (e.Command == ScrollBar.PageDownCommand || e.Command == ScrollBar.LineDownCommand)
            {
                var scrollviewer = (o as ScrollBar)?.get_nearest_parent_with_type<ScrollViewer>();
                if (scrollviewer != null)
                {
                    HandleMouseWheel(-3, scrollviewer.VerticalOffset, scrollviewer.ExtentHeight, scrollviewer.ViewportHeight);

                }
            }
            else if (e.Command == ScrollBar.PageUpCommand || e.Command == ScrollBar.LineUpCommand)
            {
                var scrollviewer = (o as ScrollBar)?.get_nearest_parent_with_type<ScrollViewer>();
                if (scrollviewer != null)
                {
                    HandleMouseWheel(3, scrollviewer.VerticalOffset, scrollviewer.ExtentHeight, scrollviewer.ViewportHeight);

                }
            }
        }
        /// <summary>
        /// Set while a RequestReport call is outstanding; requests made meanwhile are dropped, not
        /// queued.
        /// </summary>
        public bool isRequestingNews { get; set; }
        /// <summary>
        /// Paging cursor from the last reply. Empty or null requests the newest page. "end" means
        /// the reply carried no offset; load-more then stops until the next refresh reply or a
        /// Security change.
        /// </summary>
        public string newsOffset { get; set; }

        /// <summary>
        /// Minimum number of seconds between refresh requests.
        /// </summary>
        private int RequestNewestLimit = 15;
        /// <summary>
        /// Time of the last finished request; year 1 marks that no throttle applies.
        /// </summary>
        public DateTime lastRequestTime;

        private async Task RequestNewsAsync(string offset)
        {
            // An empty offset asks for the newest page, any other value for the page after it. A
            // refresh 10 s after the last request is skipped and one 15 s after goes ahead, unless
            // lastRequestTime holds year 1. Load-more requests have no time limit; only "end" or a
            // running request stops them.
            if (offset == "end" || isRequestingNews || (string.IsNullOrEmpty(offset) && lastRequestTime.Year != 1 && (DateTime.Now - lastRequestTime).TotalSeconds < RequestNewestLimit))
            {
                return;
            }
            else
            {
                isRequestingNews = true;
                var replyData = await Weldalio.Sdk.NewsCenter.Instanse.RequestReport(this.Security, NewsRequestType.ReportData, offset);//offset为空时为请求最新数据，非空时为加载更多

                // When the reply has no offset, paging ends and this reply's listData is not
                // merged into the list.
                if (string.IsNullOrEmpty(replyData.offset))
                {
                    newsOffset = "end"; //下一次请求不再请求
                }
                else
                {
                    newsOffset = replyData.offset;
                    // listData and the grid are changed only inside this dispatcher call. A
                    // refresh (empty offset) replaces the list and a load-more appends to it.
                    // SecondDealData then rebuilds columns and rows from the whole list.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (string.IsNullOrEmpty(offset))
                            listData = new List<ResearchReportDataItem>();
                        listData.AddRange(replyData.listData);
                        this.SecondDealData();
                    }));
                }
                // Reset and timestamped right after the dispatcher call is queued, possibly before
                // the queued update has run.
                isRequestingNews = false;
                lastRequestTime = DateTime.Now;
            }

        }

        #endregion End “+” item

        /// <summary>
        /// Market changes are ignored; reloads are driven by Security and StartDataFeed.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        public override void StartDataFeed()
        {
            // Always clears the grid first. Only a visible widget then resets the throttle
            // timestamp and requests the newest page.
            this.StopDataFeed();

            if (!this.IsVisible)
                return;

            this.lastRequestTime = new DateTime(1, 1, 1);
            RequestNewsAsync("");
        }

        public override void StopDataFeed()
        {
            // Only empties ItemsSource. A request already running still fills the grid when its
            // reply arrives.
            this.datagrid.ItemsSource = null;
        }
        private void setGrid()
        {
            this.grid.Children.Add(this.datagrid);
        }
        #endregion
        private string FormatOrgName(string orgName)
        {
            // Names of 5 or more characters are cut to their first 4 plus "...", so "ABCDEFG"
            // becomes "ABCD..."; shorter names pass through unchanged.
            if (orgName.Length >= 5)
            {
                return orgName.Substring(0, 4) + "...";
            }
            return orgName;
        }
        //对数据二次加工&&添加列
        private void SecondDealData()
        {
            // Returns without touching the grid when listData is null; otherwise columns and rows
            // are rebuilt from the whole list on every call.
            if (this.listData == null)
            {
                return;
            }
            ObservableCollection<AfterHeader> After_Data = new ObservableCollection<AfterHeader>();
            DataGridHeadersVisibility visibility = DataGridHeadersVisibility.All;
            try
            {
                //添加列头
                HeadList = new List<DataHeader>();
                // HeadList order fixes column indices 0 to 6, with date at index 6. resizeForRR
                // and list_width depend on these indices, so a reorder must update both.
                HeadList.Add(new DataHeader { key = "title", name = "标题" });
                HeadList.Add(new DataHeader { key = "org_info", name = "研究机构" });
                HeadList.Add(new DataHeader { key = "res_info", name = "研究员" });
                HeadList.Add(new DataHeader { key = "grade_info", name = "评级" });
                HeadList.Add(new DataHeader { key = "eps", name = $"预测EPS" });
                HeadList.Add(new DataHeader { key = "target_price", name = $"预期价" });
                HeadList.Add(new DataHeader { key = "publish_date", name = "日期" });
                // Clears and recreates all columns and runs resizeForRR before any rows are built.
                DataGridColumnAdd(HeadList, visibility);
                //添加数据
                foreach (var data in listData)
                {
                    // Text goes through Languages.GetCurrentLanguageText, and an empty rating, eps
                    // or price becomes a dash. The raw RatingChange is kept in grade_change for
                    // the rating icon and tooltip converters.
                    After_Data.Add(new AfterHeader
                    {
                        url = data.Url,
                        title = Languages.GetCurrentLanguageText(data.Title),
                        org_info = new org
                        {
                            org_name = Languages.GetCurrentLanguageText(FormatOrgName(data.Org)),
                            org_url = data.Url,
                        },
                        res_info = new res
                        {
                            res_name = Languages.GetCurrentLanguageText(data.Researcher),
                            res_url = data.Url,
                            tip = data.Honor,
                        },
                        grade_info = new grade
                        {
                            grade_name = string.IsNullOrEmpty(data.Rating) ? "—" : Languages.GetCurrentLanguageText(data.Rating),
                            grade_change = data.RatingChange,
                        },
                        eps = string.IsNullOrEmpty(data.Eps) ? "—" : data.Eps,
                        target_price = string.IsNullOrEmpty(data.Price) ? "—" : data.Price,
                        publish_date = data.Time,
                    }); ;
                }
            }
            catch (Exception ex)
            {
                // After a failure, the rows built before the exception are still shown below.
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo
                {
                    WidgetName = "ResearchReportWidget",
                    Business = "SecondDealData"
                }, ex);
            }

            // With no rows, the previous ItemsSource stays in place even though the columns were
            // rebuilt.
            if (After_Data == null || After_Data.Count == 0)
                return;
            this.datagrid.ItemsSource = After_Data;
        }

        /// <summary>
        /// 传入列头的方式
        /// </summary>
        /// <param name="visibility"></param>
        /// <param name="result_true"></param>
        private void DataGridColumnAdd(List<DataHeader> result_true, DataGridHeadersVisibility visibility = DataGridHeadersVisibility.All)
        {
            // Columns are rebuilt from scratch on each call. MinWidths per key: title 360,
            // org_info 80, res_info 80, grade_info 60, eps 250, target_price 80, publish_date 50.
            // A key the switch does not match adds an empty default template column.
            datagrid.Columns.Clear();
            foreach (var res in result_true)
            {
                string Name = Languages.GetCurrentLanguageText(res.name, false);
                DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
                switch (res.key)
                {
                    case "title":
                        dataGridTemplateColumn = TransClomunLayout("title", "360", Name, null, null, Convert.ToDouble(res.width));
                        break;
                    case "org_info":
                        // The width of five full-width characters in the Bigger font is passed as
                        // the maxLength argument; the researcher column does the same with four.
                        FormattedText FthOrg_MaxLength = Weldalio.UI.Theme.Fonts.MakeFormattedText("国国国国国", Brushes.White, Weldalio.UI.Theme.Fonts.Bigger);
                        dataGridTemplateColumn = TransClomunLayout("org_info.org_name", "80", Name, null, null, FthOrg_MaxLength.Width);
                        break;
                    case "res_info":
                        FormattedText Fth_MaxLength = Weldalio.UI.Theme.Fonts.MakeFormattedText("国国国国", Brushes.White, Weldalio.UI.Theme.Fonts.Bigger);
                        // The researcher and rating columns get tI as BindImage, which makes
                        // TransClomunLayout add an Image to their cells.
                        dataGridTemplateColumn = TransClomunLayout("res_info.res_name", "80", Name, tI, "res_info.isVislbityV", Fth_MaxLength.Width);
                        break;
                    case "grade_info":
                        dataGridTemplateColumn = TransClomunLayout("grade_info.grade_name", "60", Name, tI, "grade_info.isVislbityV");
                        break;
                    case "eps":
                        dataGridTemplateColumn = TransClomunLayout("eps", "250", Name);
                        break;
                    case "publish_date":
                        dataGridTemplateColumn = TransClomunLayout("publish_date", "50", Name);
                        break;
                    case "target_price":
                        dataGridTemplateColumn = TransClomunLayout("target_price", "80", Name);
                        break;
                }
                datagrid.Columns.Add(dataGridTemplateColumn);
            }
            // resizeForRR runs right away so the new columns get visibility and widths; while the
            // widget is hidden it returns -1 and changes nothing.
            datagrid.HeadersVisibility = visibility;
            resizeForRR();
        }

        #region 数据绑定及单元格样式渲染


        /// <summary>
        /// 研报标题设置鼠标事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FEFMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The DockPanel's Tag is bound to the row url in TransClomunLayout, and these handlers
            // are attached only to title cells. A click opens the report in a web window, records
            // the action with the client context manager and sends a click event through
            // WeldalioBratenor.
            string url = ((DockPanel)sender).Tag.ToString();

            OnShowWebDialog(url);
            WeldalioContextHelper.WeldalioContext.GetInterface<IClientContextManager>().OnUserActionPush($"用户点击查看研报详情 {url}", this);
            WeldalioBratenor.Current.SendActionInPage(24963,
                BratenorInputDevice.Mouse,
                BratenorUserInput.LeftClick,
                BratenorBurying.MapLocationInfoBury,
                new string[] { "点击", "研报内容", "资讯模块" });
        }
        /// <summary>
        /// 研报标题设置鼠标进入事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FEFMouseEnter(object sender, MouseEventArgs e)
        {
            // While hovered, the title text uses the SecurityName brush, and FEFMouseLeave
            // restores C2. Both handlers expect the text element to be the panel's first child.
            if (sender is DockPanel dockPanel && dockPanel.Children[0] is ShowTipTextBlock showTipTextBlock)
            {
                showTipTextBlock.SetForegroundKey(BrushKeys.SecurityName);
            }
        }
        /// <summary>
        /// 研报标题设置鼠标离开事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FEFMouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is DockPanel dockPanel && dockPanel.Children[0] is ShowTipTextBlock showTipTextBlock)
            {
                showTipTextBlock.SetForegroundKey(BrushKeys.C2);
            }
        }

        /// <summary>
        /// 打开web窗并导航至指定url
        /// </summary>
        private void OnShowWebDialog(string url)
        {
            // Opens a 950 x 700 news web window; if it returns null, nothing is shown.
            var window = WebWindowControl.OpenWebWindow(WebKeys.News, url, string.Empty, 950, 700);
            if (window != null)
            {
                window.Show();
            }
        }
        /// <summary>
        ///  设置不同列渲染格式
        /// </summary>
        /// <param name="BindTitleProperty"></param>
        /// <param name="HeadWidth"></param>
        /// <param name="HeadName"></param>
        /// <param name="BindImage"></param>
        /// <param name="BindImageVisibleProperty"></param>
        /// <returns></returns>
        public DataGridTemplateColumn TransClomunLayout(string BindTitleProperty, string HeadWidth, object HeadName, Image BindImage = null, string BindImageVisibleProperty = null, object maxLength = null)
        {
            // The header is a centered TextBlock, and each cell is a DockPanel holding a
            // ShowTipTextBlock bound to BindTitleProperty. Branches for specific paths then add
            // text blocks, click handling, right alignment or an icon.
            DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
            DataGridColumnHeader dataGridColumnHeader = new DataGridColumnHeader();
            TextBlock headTextBlock = new TextBlock
            {
                Padding = new Thickness(0),
                Text = HeadName.ToString(),
            };
            headTextBlock.SetFontSizeKey(FontKeys.Smaller);
            dataGridColumnHeader.Content = headTextBlock;

            dataGridColumnHeader.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Center);
            dataGridColumnHeader.SetValue(Control.VerticalContentAlignmentProperty, VerticalAlignment.Center);
            // The header and the column both take their MinWidth from HeadWidth; list_width holds
            // the same values plus 0.5.
            dataGridColumnHeader.SetValue(FrameworkElement.MinWidthProperty, Convert.ToDouble(HeadWidth));
            dataGridTemplateColumn.Header = dataGridColumnHeader;

            if (!string.IsNullOrEmpty(HeadWidth))
            {
                dataGridTemplateColumn.MinWidth = Convert.ToInt32(HeadWidth);
            }
            // 2.1 CellTemplate
            DataTemplate cellTemplate = new DataTemplate
            {
                DataType = typeof(DockPanel)
            };
            FrameworkElementFactory parentFactory = new FrameworkElementFactory(typeof(DockPanel));
            FrameworkElementFactory fatherFactory = new FrameworkElementFactory(typeof(ShowTipTextBlock));
            Binding factoryTitleBinding = new Binding
            {
                Path = new PropertyPath(BindTitleProperty),
            };
            fatherFactory.SetValue(TextBlock.PaddingProperty, new Thickness(0));
            fatherFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0));
            parentFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0));
            parentFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
            parentFactory.AppendChild(fatherFactory);

            // target_price appends a plain TextBlock bound to the same path, and fatherFactory now
            // points to it. Every later setting in this method, including the binding in the else
            // branch below, applies to that TextBlock, not the ShowTipTextBlock.
            if (BindTitleProperty == "target_price")
            {
                fatherFactory = new FrameworkElementFactory(typeof(TextBlock));
                fatherFactory.SetBinding(TextBlock.TextProperty, factoryTitleBinding);
                fatherFactory.SetValue(TextBlock.PaddingProperty, new Thickness(0));
                fatherFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0));
                parentFactory.AppendChild(fatherFactory);
            }

            // publish_date likewise appends its own TextBlock bound to publish_date. Because the
            // else branch is skipped, the ShowTipTextBlock in these cells gets no text binding.
            if (BindTitleProperty == "publish_date")
            {
                Binding factoryTitleBinding1 = new Binding
                {
                    Path = new PropertyPath("publish_date"),
                };
                fatherFactory = new FrameworkElementFactory(typeof(TextBlock));
                fatherFactory.SetBinding(TextBlock.TextProperty, factoryTitleBinding1);
                fatherFactory.SetValue(TextBlock.PaddingProperty, new Thickness(0));
                fatherFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0));
                parentFactory.AppendChild(fatherFactory);
            }
            else
            {
                // Every other path, target_price included, binds and left-aligns the element
                // fatherFactory currently points to.
                fatherFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                fatherFactory.SetBinding(TextBlock.TextProperty, factoryTitleBinding);
            }

            if (BindTitleProperty == "title")
            {
                // The row url is stored in the panel's Tag so that FEFMouseDown can open it.
                parentFactory.SetBinding(FrameworkElement.TagProperty, new Binding
                {
                    Path = new PropertyPath("url"),
                });

                parentFactory.AddHandler(FrameworkElement.MouseDownEvent, new MouseButtonEventHandler(FEFMouseDown));
                parentFactory.AddHandler(FrameworkElement.MouseEnterEvent, new MouseEventHandler(FEFMouseEnter));
                parentFactory.AddHandler(FrameworkElement.MouseLeaveEvent, new MouseEventHandler(FEFMouseLeave));
            }
            // Date, target price and any path containing the year-eps names are right-aligned. The
            // eps column binds plain "eps", so it stays left-aligned.
            if (BindTitleProperty == "publish_date" || BindTitleProperty.ToString().Contains("pre_year_eps") || BindTitleProperty.ToString().Contains("now_year_eps") || BindTitleProperty.ToString().Contains("next_year_eps") || BindTitleProperty == "target_price")
            {
                fatherFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
            }
            if (BindImage != null)
            {
                FrameworkElementFactory imageBindFactory = new FrameworkElementFactory(typeof(Image));
                // The rating column does not use BindImage's own source; its icon and tooltip both
                // come from grade_change through ImageConverter and ToopTipConverter.
                if (BindTitleProperty == "grade_info.grade_name")
                {
                    //评级值写在grade_info.grade_change的第一位作为标识符
                    var bind = new Binding
                    {
                        Path = new PropertyPath("grade_info.grade_change"),
                        Converter = new ImageConverter(),
                    };
                    //研报评级标签
                    imageBindFactory.SetBinding(ToolTipProperty, new Binding
                    {
                        Path = new PropertyPath("grade_info.grade_change"),
                        Converter = new ToopTipConverter(),
                    });

                    imageBindFactory.SetBinding(Image.SourceProperty, bind);
                    imageBindFactory.SetValue(FrameworkElement.WidthProperty, 10.0);
                }
                else
                {
                    // Here only the researcher column reaches this branch. It shows BindImage's
                    // source only when res_info.tip holds non-blank text, and uses that text as
                    // its tooltip.
                    imageBindFactory.SetValue(FrameworkElement.WidthProperty, 10.0);
                    imageBindFactory.SetValue(Image.SourceProperty, BindImage.Source);

                    var bind = new Binding
                    {
                        Path = new PropertyPath("res_info.tip"),
                        Converter = new VisibleConverter(),
                    };
                    imageBindFactory.SetBinding(VisibilityProperty, bind);

                    imageBindFactory.SetBinding(ToolTipProperty, new Binding
                    {
                        Path = new PropertyPath("res_info.tip"),
                    });
                }

                imageBindFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(4.0, 0, 0, 0));
                parentFactory.AppendChild(imageBindFactory);
                fatherFactory.SetValue(DockPanel.DockProperty, Dock.Left);
                imageBindFactory.SetValue(DockPanel.DockProperty, Dock.Left);
                // Both children dock left and LastChildFill is off, so the icon sits right after
                // the text instead of filling the rest of the cell.
                parentFactory.SetValue(DockPanel.LastChildFillProperty, false);
            }

            if (BindTitleProperty == "title")
            {
                // Title text keeps at least 360 px, matching its column's MinWidth.
                fatherFactory.SetValue(FrameworkElement.MinWidthProperty, 360.0);
            }
            else
            {
                fatherFactory.SetValue(FrameworkElement.MinWidthProperty, 0.0);
            }
            cellTemplate.VisualTree = parentFactory;
            dataGridTemplateColumn.CellTemplate = cellTemplate;
            return dataGridTemplateColumn;
        }

        /// <summary>
        /// Icons keyed by the first character of a rating-change string; keys "0" and "1" share one
        /// icon. ImageConverter and ToopTipConverter both look up this table with the same rule.
        /// </summary>
        public static Dictionary<string, Image> imageDic = new Dictionary<string, Image>
        {
            { "0", new WeldalioIconConst("RR_one") },
            { "1", new WeldalioIconConst("RR_one") },
            { "2", new WeldalioIconConst("RR_ping") },
            { "3", new WeldalioIconConst("DrawingGroup.TradeDownArrowGreenImage") },
            { "4", new WeldalioIconConst("DrawingGroup.TradeUpArrowRiseImage") }
        };

        /// <summary>
        /// Returns Visible for a value whose text is not blank, otherwise Hidden, so a hidden icon
        /// still takes up its space in the cell. One-way only: ConvertBack throws.
        /// </summary>
        public class VisibleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType,
                     object parameter, System.Globalization.CultureInfo culture)
            {
                if (value != null)
                {
                    if (!string.IsNullOrEmpty(value.ToString().Trim()))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Hidden;
                    }
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
            public object ConvertBack(object value, Type targetType,
                     object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }



        /// <summary>
        /// Expects a string of the form key,text with exactly one comma, where key is its first
        /// character. "2,abc" yields the icon stored under "2". "2" alone, "2,a,b" or an unknown
        /// key such as "7,x" yield null, so no icon is shown.
        /// </summary>
        public class ImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType,
                     object parameter, System.Globalization.CultureInfo culture)
            {
                Image image = new Image();
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    image = imageDic.TryGetValue(((string)value).Substring(0, 1), out image) && ((string)value).Split(',').Length == 2 ? image : null;
                }
                if (image != null) { return image.Source; }
                else
                {
                    return null;
                }
            }
            public object ConvertBack(object value, Type targetType,
                     object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }



        //获取研报评级tooptip

        public class ToopTipConverter : IValueConverter
        {
            /// <summary>
            /// Parses the value the same way as ImageConverter but returns the text after the
            /// comma, so "3,abc" gives "abc". Anything ImageConverter rejects gives an empty
            /// string.
            /// </summary>
            public object Convert(object value, Type targetType,
                     object parameter, System.Globalization.CultureInfo culture)
            {
                Image image = new Image();
                var res = string.Empty;
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    if (imageDic.TryGetValue(((string)value).Substring(0, 1), out image) && ((string)value).Split(',').Length == 2)
                    {
                        res = ((string)value).Split(',')[1];
                    }
                }
                return res;
            }
            public object ConvertBack(object value, Type targetType,
                     object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
