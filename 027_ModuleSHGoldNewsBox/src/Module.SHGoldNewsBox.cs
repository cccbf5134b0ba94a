/*
 * Shows a list of news headlines in a dashboard widget and opens a selected headline in a browser
 * window inside the application. The exported module only creates the widget. The widget builds a
 * read-only DataGrid over a four-column DataTable. It fetches a JSONP feed over HTTP when the data
 * feed starts and then every 30 seconds, strips the callback wrapper, deserializes the body into
 * NewsJson and rewrites the table rows on the UI thread. Selecting a row reads that row's hidden
 * URL column and either opens a browser window or sends the open one to the new address.
 */
using Theme = Weldalio.UI.Theme;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.WebIntegration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DataTable = System.Data.DataTable;
using Window = System.Windows.Window;
using Weldalio.UI.Controls;

namespace Module.SHGoldNewsBox
{
    /// <summary>
    /// The MEF export lets the host discover this class as a ViewableModule; CreateWidget returns a
    /// new widget bound to this module on each call.
    /// </summary>
    [Export(typeof(Weldalio.Sdk.ModuleModel.ViewableModule))]
    public class SHGoldNewsBoxModule : Weldalio.Sdk.ModuleModel.ViewableModule
    {
        public override Weldalio.Sdk.ModuleModel.ModuleKey key => Weldalio.Sdk.ModuleModel.InternalKeys.SHGoldNewsBox;

        public SHGoldNewsBoxModule()
        {

        }

        public override Weldalio.Sdk.ModuleModel.Widget CreateWidget()
        {
            return new SHGoldNewsBoxWidget(this);
        }

    }

    public class SHGoldNewsBoxWidget : Weldalio.Sdk.ModuleModel.Widget, Weldalio.Sdk.ModuleModel.ISecuritySettable
    {
        /// <summary>
        /// Non-null only while the browser window is open, because the window's Closed handler sets
        /// it back to null; on_show_web_dialog checks it to decide between opening a window and
        /// reusing the open one.
        /// </summary>
        WebControl _browser_control;

        /// <summary>
        /// Smallest row height in pixels; resize_cloumn_height fits as many whole rows of at least
        /// this height as the grid's height allows.
        /// </summary>
        const double row_height = 25;

        /// <summary>
        /// These strings are both the DataTable column names and the property names that
        /// AutoGeneratingColumn reports, so each column's styling depends on the two matching.
        /// </summary>
        const string StrType = "资讯";
        const string StrTitle = "标题";
        const string StrTime = "时间";
        const string StrUrl = "链接";

        /// <summary>
        /// Stays BadSecurity until a security is set; the feed URL does not depend on it.
        /// </summary>
        Weldalio.Core.Security _security = Weldalio.Core.Security.BadSecurity;

        /// <summary>
        /// Elapsed fires on a thread-pool thread, so RequestNewsData runs off the UI thread and the
        /// table is only changed through Dispatcher.BeginInvoke.
        /// </summary>
        System.Timers.Timer _timer;

        DataGrid NewsGrid;
        DataTable NewsGridDatatable;

        string RequestUrl;
        
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Weldalio.Core.Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;

                // The timer is stopped first so a hidden widget stays idle; when visible it
                // fetches at once and restarts the timer, which also restarts the 30-second wait.
                _timer.Enabled = false;

                if (this.IsVisible)
                {
                    RequestNewsData();
                    _timer.Enabled = true;
                }
            }
        }

        public SHGoldNewsBoxWidget(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
        {
            NewsGrid = new DataGrid();
            NewsGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;

            NewsGridDatatable = new DataTable();

            init_data_table(NewsGridDatatable);

            init_data_grid(NewsGrid, NewsGridDatatable);

            RequestUrl = "http://comment.10jqka.com.cn/gcx/pcnews_gjkx|gjsgd_0_100_renderLatestNews_jsonp/";

            _timer = new System.Timers.Timer();
            // 30,000 ms, so a visible widget refreshes every 30 seconds.
            _timer.Interval = 1000 * 30;
            _timer.Elapsed += _timer_elapsed;

            Loaded += (sender, e) =>
            {
            };
        }

        public override Weldalio.Sdk.ModuleModel.WidgetLayout CreateDefaultLayout()
        {
            return new Weldalio.Sdk.ModuleModel.WidgetLayout()
            {
                Content = NewsGrid
            };
        }

        private void _timer_elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            RequestNewsData();
        }

        #region 数据
        private void init_data_table(DataTable datatable)
        {
            datatable.Columns.Add(StrType);
            datatable.Columns.Add(StrTitle);
            datatable.Columns.Add(StrTime);
            datatable.Columns.Add(StrUrl);
            datatable.Rows.Clear();
        }

        private void init_data_grid(DataGrid datagrid, DataTable datatable)
        {
            datagrid.IsReadOnly = true;
            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            datagrid.AutoGenerateColumns = true;
            datagrid.SelectionMode = DataGridSelectionMode.Single;
            datagrid.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            datagrid.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
            DataGridExtension.SetBackgroundKey(datagrid, "Brush.Module");
            datagrid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            datagrid.HeadersVisibility = DataGridHeadersVisibility.None;

            // Each generated column is replaced by a text column bound to the same column name,
            // sharing a copied theme cell style and a vertically centred TextBlock style.
            datagrid.AutoGeneratingColumn += (sender, e) =>
            {
                var Column = new DataGridTextColumn();

                var cell = Theme.MakeCellStyleCopy();

                Style style = new Style(typeof(TextBlock));
                style.Setters.Add(new Setter(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Center));

                Binding b = new Binding(e.PropertyName);
                Column.Binding = b;
                var header = new DataGridColumnHeader() { Content = e.PropertyName };
                header.SetValue(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
                header.SetValue(BorderThicknessProperty, new Thickness(0));
                Column.Header = header;

                style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Left));

                if (e.PropertyName == StrType )
                {
                }
                else if (e.PropertyName == StrTitle)
                {                    
                    // Star width gives the title all space left after the fixed 50-pixel time
                    // column and the auto-sized type column.
                    Column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
                else if (e.PropertyName == StrTime )
                {
                    style.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                    style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left));
                    Column.Width = 50;
                }
                else if (e.PropertyName == StrUrl )
                {
                    // The URL column is hidden but stays in each row, so the selection handler can
                    // still read the link.
                    Column.Visibility = System.Windows.Visibility.Collapsed;
                }

                Column.CellStyle = cell;
                Column.ElementStyle = style;

                e.Column = Column;
            };
            // Binding to DefaultView is what makes the grid generate one column per table column
            // through the handler above.
            datagrid.ItemsSource = datatable.DefaultView;
            datagrid.SizeChanged += (sender, e) =>
                {
                    resize_cloumn_height();
                };
            datagrid.SelectionChanged += (sender, e) =>
            {
                var index = datagrid.SelectedIndex;

                // SelectedIndex is -1 when the selection is cleared, for example when
                // fill_data_to_table sets ItemsSource to null, so no window opens then.
                if (index < 0)
                {
                    return;
                }

                var select_row = datagrid.Items[index] as DataRowView;
                var m = new KeyboardElfResultCastArgs();

                if (datagrid.Items.Count > 0)
                {
                    var url = select_row[StrUrl].ToString();

                    on_show_web_dialog(url);
                }

                e.Handled = true;
            };
        }    
    #endregion

        #region http请求
        public void RequestNewsData()
        {
            Weldalio.Sdk.Quotes.http_RequestArgs m = new http_RequestArgs(RequestUrl);

            // The reply arrives through a callback; anything that is not an http_ReplyData is
            // ignored.
            DataService.Current.Provider.SendRequest(m).RequestReplied((_, e) =>
            {
                http_ReplyData reply_data = e as http_ReplyData;

                if (reply_data == null)
                {
                    return;
                }

                try
                {
                    // The JSONP text is unwrapped in two steps: "cb({...})" loses its last
                    // character to become "cb({...}", then everything up to and including the
                    // first "(" is removed, leaving "{...}".
                    string replydata = reply_data.data.Substring(0, reply_data.data.Length - 1);

                    int startindex = replydata.IndexOf('(');

                    replydata = replydata.Remove(0, startindex + 1);

                    NewsJson news_jsonSerial = JsonConvert.DeserializeObject<NewsJson>(replydata);
                                        
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        fill_data_to_table(news_jsonSerial);
                    }));
                }
                catch (Exception)
                {
                    // An empty reply, a parse error or any other exception drops this round, and
                    // the grid keeps its previous rows until the next tick.
                    return;
                }
            });
        }
        #endregion

        #region gridview 数据
        /// <summary>
        /// Resizes the table to exactly one row per news item, then overwrites every row in order,
        /// so rows are reused rather than rebuilt.
        /// </summary>
        public void fill_data_to_table(NewsJson newsjson)
        {
            NewsGrid.ItemsSource = null;

            int count = 0;
            int olengh = NewsGridDatatable.Rows.Count;
            int nlengh = newsjson.data.Count;

            NewsGrid.ItemsSource = null;

            // Adds rows only when the feed has more items: 3 existing rows and 5 items add 2 rows;
            // the loop does not run when the difference is zero or negative.
            for (int i = 0; i < nlengh - olengh; i++)
            {
                NewsGridDatatable.Rows.Add();
            }

            // Removes the surplus from the front: 7 rows and 5 items give i from 5 to 6, two
            // RemoveAt(0) calls, leaving 5 rows.
            if (NewsGridDatatable.Rows.Count > nlengh)
            {
                int oCount = NewsGridDatatable.Rows.Count;
                for (int i = oCount - (oCount - nlengh); i < oCount; i++)
                {
                    NewsGridDatatable.Rows.RemoveAt(0);
                }
            }

            // The grid is reattached before the rows are filled, so the new values reach it
            // through the view's change notifications.
            NewsGrid.ItemsSource = NewsGridDatatable.DefaultView;

            // The row count now equals the item count, so count stays a valid row index for every
            // item.
            foreach (var item in newsjson.data)
            {
                var udr = NewsGridDatatable.Rows[count];

                insert_to_dr(udr, item);

                count++;
            }
        }

        public void insert_to_dr(DataRow dr, NewsData item)
        {
            var atimes = item.date.Split(' ');

            // A date with no space cannot be split into date and time, so the row keeps whatever
            // it held before.
            if (atimes.Length < 2)
            {
                return;
            }

            dr[StrType] = "[资讯]";
            dr[StrTitle] = item.title;
            dr[StrUrl] = item.url;

            DateTime otime = FormatDateTime(item.date);
            // Only month and day are compared, so "12-05 09:30" shows "09:30" on any 5 December
            // and "12-05" on any other day.
            if (otime.Month == DateTime.Now.Month && otime.Day == DateTime.Now.Day)
            {
                dr[StrTime] = atimes[1];
            }
            else
            {
                dr[StrTime] = atimes[0];
            }
        }

        private DateTime FormatDateTime(string strtime)
        {
            // "12-05 09:30" becomes "12050930" to match "MMddHHmm". A date of another shape, or
            // one that does not exist this year, gives DateTime.MinValue (1 January), so the item
            // shows its date part on any other day.
            DateTime.TryParseExact(strtime.Replace(" ", "").Replace(":", "").Replace("-", ""), "MMddHHmm", CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime time);
            return time;
        }
        #endregion

        public void resize_cloumn_height()
        {
            // The grid is 2 pixels shorter than the widget: an ActualHeight of 150 gives h = 148,
            // ha = 5 and a row height of 29.6; below 27 pixels ha is 0 and the row height is left
            // unchanged.
            double h = base.ActualHeight - 2;
            var ha = (int)( h / row_height);
            if (ha == 0)
            {
                return;
            }

            NewsGrid.RowHeight = h / ha;
        }

        private void on_show_web_dialog(string url)
        {
            // A window object is built on every call, but it is only set up and shown when no
            // browser control exists.
            var web_window = new WeldalioWindow(true, false);
            web_window.EnableEscapeQuit();

            if (_browser_control == null)
            {
                _browser_control = new WebControl(ParentModule);

                web_window.Content = _browser_control;

                _browser_control.Loaded += (sender1, e1) =>
                {
                    // Navigation waits for Loaded, so the first address is loaded only after the
                    // control is in the window.
                    _browser_control.navigate(url);
                };

                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Owning the window to the host window keeps it in front of that window and out of
                // the taskbar.
                web_window.Owner = Window.GetWindow(this) as WeldalioWindow;
                web_window.ShowInTaskbar = false;

                web_window.Loaded += (sender2, e2) =>
                {
                    web_window.SetTitleContent("");
                    web_window.Title = StrType;
                    web_window.MinimizeButton.Visibility = Visibility.Collapsed;
                };

                web_window.Closed += (sender3, e3) =>
                {
                    // Closing disposes the browser and clears the field, so the next selection
                    // builds a new window.
                    _browser_control?._webbrowser.Dispose();
                    _browser_control = null;
                    web_window = null;
                };

                web_window.Show();
            }
            else
            {
                // While the window is open, later selections only send the existing browser to the
                // new URL.
                _browser_control.navigate(url);
            }
        }

        public override void MarketChanged(string market)
        {

        }

        /// <summary>
        /// 订阅数据
        /// </summary>
        public override void StartDataFeed()
        {
            // The timer is enabled and a fetch is made at once, so the first data does not wait 30
            // seconds.
            _timer.Enabled = true;
            RequestNewsData();
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        public override void StopDataFeed()
        {
            // Only the timer is stopped; a request already sent still fills the table when its
            // reply arrives.
            _timer.Enabled = false;
        }
    }

    /// <summary>
    /// Newtonsoft maps JSON keys onto these public fields by name; any key missing from the reply
    /// keeps its empty default.
    /// </summary>
    public class NewsJson
    {
        public string msg = string.Empty;
        public string code = string.Empty;
        public List<NewsData> data = new List<NewsData>();
    }
    public class NewsData
    {
        public string listid = string.Empty;
        public string seq = string.Empty;
        public string title = string.Empty;
        public string url = string.Empty;
        public string date = string.Empty;
    }
}
