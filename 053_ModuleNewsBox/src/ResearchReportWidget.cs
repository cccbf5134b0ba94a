/*
 * Fetches research reports for the current security and shows them in a read-only WPF DataGrid,
 * with a browser popup for the selected report. Setting the security or calling StartDataFeed
 * cancels any pending request and sends a new one. The reply's first item supplies the column
 * headers (HeadList) and every later item becomes a row, with its url and date rewritten, before
 * SecondDealData sets ItemsSource. DataGridColumnAdd then builds one template column per header
 * through TransClomunLayout, and resizeForRR picks which of the nine indexed columns fit the
 * current width. The nested converters turn row fields into icons, tooltips, visibility and short
 * dates for the cell templates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Data;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Quotes;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI.Controls;
using Weldalio.Core;
using InfoReplyData = Weldalio.Sdk.Quotes.InfoReplyData;

namespace Module.NewsBox
{
    public class ResearchReportWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Raw reply items from the last completed request: item 0 carries the header JSON and each
        /// later item one report row; SecondDealData reads it.
        /// </summary>
        public List<InfoReplyDataItem> Listdata { get; set; }
        Grid grid = new Grid();
        /// <summary>
        /// Request still pending, if any; it is cancelled and cleared before a new one is sent and
        /// in StopDataFeed.
        /// </summary>
        Weldalio.Sdk.Requestor result_request;

        DataGrid datagrid = new DataGrid();
        /// <summary>
        /// Column definitions parsed from the first reply item; DataGridColumnAdd adds one column
        /// per entry in this order, so entry order fixes the column indexes that resizeForRR and
        /// setColumns rely on.
        /// </summary>
        List<DataHeader> HeadList = new List<DataHeader>();
        /// <summary>
        /// Set to the grid's ActualWidth on every resizeForRR pass and used as the width to fill.
        /// </summary>
        public double currentLength = 0;
        public double totalLength = 1000;

        /// <summary>
        /// 提示图标
        /// </summary>
        private Image tI = new WeldalioIconConst("RR_V");

        /// <summary>
        /// One WebControl shared by the report popup: while it is non-null a click only navigates
        /// it, and the window's Closed handler resets it to null.
        /// </summary>
        WebControl _browser_control = null;

        /// <summary>
        /// Stays BadSecurity until the security property is set.
        /// </summary>
        Security _security = Security.BadSecurity;

        ScrollBar scrollbar;

        /// <summary>
        /// 刷新滚动条占用的宽度
        /// </summary>
        double scrollwidth = 16.0;

        /// <summary>
        /// Width level chosen by the last auto-sized resizeForRR pass (0 when none matched); the
        /// wide branch leaves it unchanged, so resizeForRR then returns the earlier level.
        /// </summary>
        int test_count = 0;

        /// <summary>
        /// Column widths
        /// </summary>
        List<double> list_width = new List<double> { 360, 80, 80, 60, 100, 100, 100, 80, 50 };

        /// <summary>
        /// 各宽度档位下显示的列
        /// </summary>
        private static readonly int[][] level_columns = new int[][]
        {
            new[] { 0 },
            new[] { 0, 8 },
            new[] { 0, 1, 8 },
            new[] { 0, 1, 3, 8 },
            new[] { 0, 1, 2, 3, 8 },
            new[] { 0, 1, 2, 3, 5, 8 },
            new[] { 0, 1, 2, 3, 4, 5, 8 },
            new[] { 0, 1, 2, 3, 4, 5, 6, 8 },
        };

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="parent_module"></param>
        public ResearchReportWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // Wiring the handlers and fixed grid options here means the Loaded and SizeChanged
            // resize handlers exist before the grid is first shown.
            setDataGrid();
        }

        #region ISecuritySettable Members
        /// <summary>
        /// The explicit interface member forwards to the public property, so both ways of setting
        /// the security run the same setter.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        public Security security
        {
            set
            {
                // The value is always stored, but only a visible widget reloads; a hidden one
                // fetches data on its next StartDataFeed.
                _security = value;

                if (IsVisible)
                {
                    // Clearing the rows first keeps the previous security's reports off screen
                    // while the new request is pending.
                    this.datagrid.ItemsSource = null;
                    StartDataFeed();
                }
            }
            get { return _security; }
        }
        #endregion

        /// <summary>
        /// 默认layout.
        /// </summary>
        /// <returns></returns>
        public override WidgetLayout CreateDefaultLayout()
        {
            // The layout content is the grid that holds the DataGrid.
            setGrid();
            // tI is sized to 10x10; TransClomunLayout reuses its Source as the tip icon in the
            // res_info column.
            tI.Width = 10;
            tI.Height = 10;

            return new WidgetLayout
            {
                Content = grid
            };
        }

        /// <summary>
        /// 设置datagrid表头是否显示
        /// </summary>
        /// <param name="visibility"></param>
        /// <param name="headers"></param>
        public virtual void SetColumnHeadersVisibility(Visibility visibility, params string[] headers)
        {
            var cols = this.datagrid.Columns;
        }

        /// <summary>
        /// Adds the MinWidth of the first count-1 columns plus column 8, or only column 0 when
        /// count is 1; with min widths 360, 80, 80, …, 50, count 1 gives 360, count 2 gives 410 and
        /// count 3 gives 490. At least nine columns must exist.
        /// </summary>
        private double get_col_width(int count)
        {
            double colwidth = 0;
            for (int i = 0; i < (count == 1 ? 1 : count - 1); i++)
            {
                colwidth += datagrid.Columns[i].MinWidth;
            }
            if (count != 1)
                colwidth += datagrid.Columns[8].MinWidth;
            return colwidth;
        }

        /// <summary>
        /// 根据DataGrid的宽度设置是否展示、单元格的宽度
        /// </summary>
        private int resizeForRR()
        {
            try
            {
                // Returns -1 and changes nothing while the widget is hidden.
                if (!IsVisible) return -1;

                // Visible columns go back to their base pixel widths from list_width before
                // measuring, so this pass does not start from widths stretched by an earlier pass.
                foreach (DataGridColumn col in datagrid.Columns)
                {
                    if (col.Visibility == Visibility.Visible)
                    {
                        col.Width = new DataGridLength(list_width[datagrid.Columns.IndexOf(col)], DataGridLengthUnitType.Pixel);
                    }
                }

                var total_width = datagrid.ActualWidth;
                var is_auto = false;

                currentLength = total_width;

                int level = 0;
                // Returns -2 when no columns exist yet, for example before the first reply has
                // built them.
                if (datagrid.Columns.Count == 0) return -2;

                // Below the threshold the widest fitting level i (1 to 8) is found: with
                // ActualWidth 520 and scrollwidth 16, 504 falls in [get_col_width(3)=490,
                // get_col_width(4)=570), so level 3 shows columns {0, 1, 8}. Widths under
                // get_col_width(1) or from get_col_width(9) upward leave the level at 0 and the
                // visibilities untouched.
                if (currentLength - scrollwidth <= 1010)
                {
                    is_auto = true;
                    for (int i = 1; i < 9; i++)
                    {
                        double min_width = get_col_width(i);
                        double max_width = get_col_width(i + 1);
                        if (currentLength - scrollwidth >= min_width && currentLength - scrollwidth < max_width)
                        {
                            level = i;
                            break;
                        }
                    }

                    if (level > 0)
                    {
                        var visible_columns = level_columns[level - 1];
                        for (int i = 0; i < 9; i++)
                        {
                            datagrid.Columns[i].Visibility = visible_columns.Contains(i) ? Visibility.Visible : Visibility.Collapsed;
                        }
                    }
                    test_count = level;
                }
                else
                {
                    is_auto = false;
                    // Wide enough for all columns, so all nine are made visible.
                    setColumns();
                }

                // Once the vertical scroll bar shows, the allowance becomes 14 for this pass and
                // later ones, because nothing shown sets it back to 16.
                if (datagrid.VerticalScrollBarVisibility == ScrollBarVisibility.Visible)
                {
                    scrollwidth = 14;
                }

                // Sums the widths of the visible columns, using MinWidth in the auto-sized branch
                // and ActualWidth otherwise, and counts them.
                double width = 0;
                int count = 0;
                foreach (DataGridColumn col in datagrid.Columns)
                {
                    if (col.Visibility == Visibility.Visible)
                    {
                        width += (is_auto ? col.MinWidth : col.ActualWidth);
                        count++;
                    }
                }

                double val = 0;
                // The leftover width is split evenly: 504 - 490 = 14 over 3 columns adds about
                // 4.67 to each. A negative leftover shrinks the columns, and with no visible
                // column val stays 0.
                if (count != 0) val = (currentLength - scrollwidth - width) / count;
                foreach (DataGridColumn col in datagrid.Columns)
                {
                    if (col.Visibility == Visibility.Visible)
                    {
                        // Each visible column gets its width plus its share, less half a pixel, so
                        // the columns sum to slightly under the available width.
                        col.Width = new DataGridLength((val) + col.ActualWidth - 0.5, DataGridLengthUnitType.Pixel);
                    }
                    else continue;
                }

            }
            catch (Exception) { }

            // Returns the level stored in test_count; exceptions are swallowed, so a failing pass
            // still returns the last level.
            return test_count;
        }

        private void setDataGrid()
        {
            datagrid.RowHeight = 22;
            datagrid.ColumnHeaderHeight = 22;
            // Marking selection changes as handled stops the routed event from reaching parent
            // elements.
            datagrid.SelectionChanged += (s, e) => {   
                   e.Handled = true; };
            
            datagrid.AutoGeneratingColumn += (s, e) =>
            {
                // Applies the shared cell style by resource key, so the grid's cells follow that
                // resource.
                datagrid.SetResourceReference(DataGrid.CellStyleProperty, "constDataGridCellFore");
            };
            datagrid.Loaded += (s, e) =>
            {
                // Both the first load and every size change recompute which columns show and how
                // wide they are.
                resizeForRR();
            };
            datagrid.SizeChanged += (s, e) =>
            {
                resizeForRR();
            };
            
            // Users can't resize, sort or reorder, so columns keep the indexes and widths that
            // resizeForRR assigns.
            datagrid.CanUserResizeColumns = false;
            datagrid.CanUserResizeRows = false;
            datagrid.CanUserSortColumns = false;
            datagrid.CanUserReorderColumns = false;
            datagrid.IsReadOnly = true;
            datagrid.ClipboardCopyMode = DataGridClipboardCopyMode.None;
            
            datagrid.AutoGeneratingColumn += (s, e) => {
                try
                {
                    if(!IsVisible)
                    {
                        return;
                    }
                }
                catch (Exception) { }

            };
            // find VerticalScrollBar 
            datagrid.Loaded += (sender, e) =>
            {
                try
                {
                    if (!IsVisible)
                    {
                        return;
                    }
                    // Invokes the non-public GetTemplateChild through reflection to reach the
                    // template part named DG_ScrollViewer, then looks up the vertical scroll bar
                    // in that viewer's template; failures leave scrollbar unset.
                    ScrollViewer scrollViewer = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(datagrid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
                    if (scrollViewer != null)
                        scrollbar = scrollViewer.Template.FindName("PART_VerticalScrollBar", scrollViewer) as ScrollBar;
                }
                catch (Exception) { }
            };
        }

        /// <summary>
        /// 自动生成的列的Visibility
        /// </summary>
        /// <param name="e"></param>
        private void setColumnListVisibility(DataGridAutoGeneratingColumnEventArgs e, string str0, string str1, string str2, string str3, string str4, string str5, string str6, string str7, string str8, string str9, string str10, string str11)
        {
            // Each of the twelve names is checked against the same generated column, which is
            // collapsed if any of them matches its property name.
            setColumnVisibility(e, str0);
            setColumnVisibility(e, str1);
            setColumnVisibility(e, str2);
            setColumnVisibility(e, str3);
            setColumnVisibility(e, str4);
            setColumnVisibility(e, str5);
            setColumnVisibility(e, str6);
            setColumnVisibility(e, str7);
            setColumnVisibility(e, str8);
            setColumnVisibility(e, str9);
            setColumnVisibility(e, str10);
            setColumnVisibility(e, str11);
        }
        private void setColumnVisibility(DataGridAutoGeneratingColumnEventArgs e, string str)
        {
            // The comparison is exact and case-sensitive.
            if (e.PropertyName.ToString() == str)
            {
                e.Column.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Market changed; just change the display content of widget.
        /// </summary>
        /// <param name="market"></param>
        public override void MarketChanged(string market)
        {
        }

        /// <summary>
        /// Let the widget to get its data and start display.
        /// </summary>
        public override void StartDataFeed()
        {
            // Stopping first cancels any pending request, so a hidden widget only stops while a
            // visible one also starts a new request.
            this.StopDataFeed();
            if (IsVisible)
            {
                basisSecurityGetListDataAndDealData(_security);
            }
        }

        /// <summary>
        /// Let the widget to stop getting data. It should do some cleanup job as well.
        /// </summary>
        public override void StopDataFeed()
        {
            if (result_request != null)
            {
                result_request.Cancel();
                result_request = null;
            }
        }

        /// <summary>
        /// 添加grid
        /// </summary>
        private void setGrid()
        {
            grid.Children.Add(datagrid);
        }

        private void setColumns()
        {
            // Shows all nine columns by index, so at least nine columns must exist.
            datagrid.Columns[0].Visibility = Visibility.Visible;
            datagrid.Columns[1].Visibility = Visibility.Visible;
            datagrid.Columns[2].Visibility = Visibility.Visible;
            datagrid.Columns[3].Visibility = Visibility.Visible;
            datagrid.Columns[4].Visibility = Visibility.Visible;
            datagrid.Columns[5].Visibility = Visibility.Visible;
            datagrid.Columns[6].Visibility = Visibility.Visible;
            datagrid.Columns[7].Visibility = Visibility.Visible;
            datagrid.Columns[8].Visibility = Visibility.Visible;
        }
        private void basisSecurityGetListDataAndDealData(Security security)
        {
            // Asks the data provider for research-report info about the given security.
            var researchreport_info_request = new InfoRequestArgs(security, Weldalio.Core.InfoType.ResearchReport);
            if (result_request != null)
            {
                result_request.Cancel();
                result_request = null;
            }
            result_request = DataService.Current.Provider.SendRequest(researchreport_info_request);
            // When the reply completes, its data list replaces Listdata and SecondDealData
            // rebuilds the rows and columns from it.
            result_request.DoneUI((_, reply) =>
            {
                var data = (reply as InfoReplyData).data;

                var Listdata = new List<InfoReplyDataItem>();
                this.Listdata = Listdata;
                this.Listdata = data;

                SecondDealData();
            });
        }
        private void SecondDealData()
        {
            // With no data the grid is left as it is.
            if (Listdata == null) return;
            ObservableCollection<AfterHeader> resultsData = new ObservableCollection<AfterHeader>();
            // Any exception, such as a row url with fewer than two numeric segments, ends the
            // loop; rows added before it are still shown.
            try
            {

                foreach (var re in Listdata)
                {
                    // The item equal to the first one is treated as the header definition and not
                    // as a row.
                    if (re.Equals(Listdata[0]))
                    {
                        var info = Listdata[0].properties;
                        // The JSON payload follows a "\ninfo=" marker inside properties. If
                        // several markers are present, the last match wins. With no marker, the
                        // whole string is parsed as it is.
                        foreach (Match m in Regex.Matches(info, @"\ninfo=.*"))
                        {
                            info = m.Value.Replace("\ninfo=", "");
                        }
                        var jsonObject = JObject.Parse(info);
                        // The "head" array replaces HeadList, which DataGridColumnAdd reads after
                        // the rows are set.
                        HeadList = JsonConvert.DeserializeObject<List<DataHeader>>(jsonObject["head"].ToString());
                    }
                    else
                    {
                        // Uses the same marker extraction as the header item; since '.' stops at a
                        // line break, only the rest of that line is taken as the row JSON.
                        string param = re.properties;
                        foreach (Match m in Regex.Matches(param, @"\ninfo=.*"))
                        {
                            param = m.Value.Replace("\ninfo=", "");
                        }

                        var result = JsonConvert.DeserializeObject<AfterHeader>(param);
                        var newsurl = re.url;

                        // Commas in a non-empty tip become line breaks, so the tooltip bound to
                        // res_info.tip shows one entry per line.
                        var tip = result.res_info.tip;
                        if (tip != null && tip != "")
                        {
                            var changetip = tip.Replace(",", "\n");
                            result.res_info.tip = changetip;
                        }
                        // Collects every "/digits" segment of the url in order, without its slash:
                        // a path ending "/11/22.html" yields ["11", "22"].
                        string pattern = @"\/\d+";
                        var dataValue = string.Empty;
                        var list = new List<string> { };
                        foreach (Match m in Regex.Matches(newsurl, pattern))
                        {
                            dataValue = m.Value.Replace("/", "");
                            list.Add(dataValue);
                        }

                        // publish_date arrives as a numeric string that converter.to_datetime
                        // turns into a date.
                        var publishtimeego = Convert.ToInt64(result.publish_date);

                        // The date is formatted twice: yyyy-MM-dd for display and sorting,
                        // yyyyMMdd for the url.
                        var publishtime = converter.to_datetime(publishtimeego).ToString("yyyy-MM-dd");
                        var ub_head_time = converter.to_datetime(publishtimeego).ToString("yyyyMMdd");
                        var newsidValue = result.news_id;
                        // The first numeric segment maps to the yyyyMMdd date and the second to
                        // news_id; two equal segments would be a duplicate key and throw.
                        var Dictionary = new Dictionary<string, string>(){
                                {list[0],ub_head_time},{list[1],newsidValue}};
                        var after = string.Empty;
                        foreach (var kvp in Dictionary)
                        {
                            // Replace swaps every occurrence of each segment anywhere in the url,
                            // so "/11/22" becomes "/<yyyyMMdd>/<news_id>".
                            newsurl = newsurl.Replace(kvp.Key, kvp.Value);
                            after = newsurl;
                        }
                        // The row keeps the rewritten url for the click handler and the display
                        // date for the date column.
                        result.url = after;
                        result.publish_date = publishtime;
                        resultsData.Add(result);
                    }
                }
            }
            catch (Exception) { }

            if (resultsData == null || resultsData.Count == 0) return;

            // yyyy-MM-dd strings sort in the same order as the dates, so descending order puts the
            // newest report first; the grid gets the deferred sorted sequence, not the collection
            // itself.
            datagrid.ItemsSource = resultsData.OrderByDescending(o => o.publish_date);
            // Columns are rebuilt from HeadList after every load, so a changed header list changes
            // the grid layout.
            DataGridColumnAdd(HeadList);
        }

        private void DataGridColumnAdd(List<DataHeader> result_true)
        {
            // Old columns are dropped and one is added per header in order; a key not in the
            // switch still adds the empty column created below, so the column count always equals
            // the header count.
            datagrid.Columns.Clear();
            foreach (var i in result_true)
            {
                var addres = new DataGridTemplateColumn();
                var addkey = i.key;
                switch (addkey)
                {
                    case "title":
                        // Title column with a 360 minimum width, the widest base width in the
                        // layout.
                        addres = TransClomunLayout("title", "360", i.name,
                            maxLength: Convert.ToDouble(i.width));
                        break;
                    case "org_info":
                        var orgWidthSample = OS.make_formatted_text(@"国国国国国", Brushes.White, Weldalio.UI.Theme.GetFontSize("FontSize.Biggest"));
                        addres = TransClomunLayout("org_info.org_name", "80", i.name,
                            maxLength: orgWidthSample.Width);
                        break;
                    case "res_info":
                        var resWidthSample = OS.make_formatted_text(@"国国国国", Brushes.White, Weldalio.UI.Theme.GetFontSize("FontSize.Biggest"));
                        // The res_info column shows the tip icon from tI next to the name, visible
                        // only when the row has a tip.
                        addres = TransClomunLayout("res_info.res_name", "80", i.name, tI, "res_info.isVislbityV",
                            maxLength: resWidthSample.Width);
                        break;
                    case "grade_info":
                        // For the "评级" header TransClomunLayout ignores tI's Source and binds the
                        // icon to grade_info.grade_change instead.
                        addres = TransClomunLayout("grade_info.grade_name", "60", i.name, tI, "grade_info.isVislbityV");
                        break;
                    case "pre_year_eps":
                        addres = TransClomunLayout("pre_year_eps", "100", i.name);
                        break;
                    case "now_year_eps":
                        addres = TransClomunLayout("now_year_eps", "100", i.name);
                        break;
                    case "next_year_eps":
                        addres = TransClomunLayout("next_year_eps", "100", i.name);
                        break;
                    case "publish_date":
                        addres = TransClomunLayout("publish_date", "50", i.name);
                        break;
                    case "target_price":
                        addres = TransClomunLayout("target_price", "80", i.name);
                        break;
                }

                datagrid.Columns.Add(addres);
            }

            // Recomputes visibility and widths now that the column set has changed.
            resizeForRR();
        }
        private void FEFMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {           
            // Tag holds the row url bound by the title template, and the first TextBlock found
            // under the panel gives the title shown on the popup.
            string str = (sender as DockPanel).Tag.ToString();            
            var tb = Helpers.find_visual_children<TextBlock>(sender as DockPanel).FirstOrDefault();
            string tbStr = tb?.Text;           
            on_show_web_dialog(str, tbStr);
            // Records the click as a user action with fixed labels through SendActionInPage.
            WeldalioBratenor.Current.SendActionInPage(24963, Weldalio.Sdk.BratenorInputDevice.mouse, Weldalio.Sdk.BratenorUserInput.click, Weldalio.Sdk.BratenorBurying.action,
                                                   "点击", "研报内容", "资讯模块"); 
        }
        private void FEFMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DockPanel dockpanel = sender as DockPanel;
            if (dockpanel != null)
            {
                // Child 0 is the ShowTipTextBlock that TransClomunLayout appends first; hovering
                // switches it to the security-name brush, and leaving restores the text brush.
                ShowTipTextBlock _TbName = dockpanel.Children[0] as ShowTipTextBlock;
                if (_TbName != null) _TbName.SetForegroundKey("Brush.SecurityName");
            }
        }
        private void FEFMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DockPanel dockpanel = sender as DockPanel;
            if (dockpanel != null)
            {
                ShowTipTextBlock _TbName = dockpanel.Children[0] as ShowTipTextBlock;
                if (_TbName != null) _TbName.SetForegroundKey("Brush.Text");
            }
        }
        private void on_show_web_dialog(string url, string name)
        {
            // A window is created on every call but is shown only when no browser control exists;
            // otherwise the open control just navigates to the new url.
            var web_window = new WeldalioWindow(true, false) ;
            web_window.EnableEscapeQuit();
            
            if (_browser_control == null)
            {
                _browser_control = new WebControl(ParentModule);

                web_window.Content = _browser_control;
                // Navigation starts once the control raises Loaded inside the window.
                _browser_control.Loaded += (sender, e) =>
                {
                    _browser_control.navigate(url);
                };

                web_window.Width = 950;
                web_window.Height = 700;
                web_window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // The owner is the window containing this widget when it is a WeldalioWindow,
                // otherwise null.
                web_window.Owner = Window.GetWindow(this) as WeldalioWindow;
                web_window.Loaded += (sender, e) =>
                {
                    // The title is set only for a non-empty name, shortened by get_limited_title.
                    if (!string.IsNullOrEmpty(name))
                    {
                        string title = name.get_limited_title();
                        web_window.SetTitleContent(title);
                        web_window.Title = title;
                    }
                };
                web_window.Closed += (sender, e) =>
                {
                    // Closing disposes the browser and clears the field, so the next click opens a
                    // new window.
                    _browser_control?._webbrowser.Dispose();
                    _browser_control = null;
                    web_window = null;
                };
                web_window.Show();
            }
            else
            {
                _browser_control.navigate(url);
            }

        }

        /// <summary>
        /// Builds a template column whose header is a centered 12-point TextBlock; HeadWidth sets
        /// both the header's and the column's MinWidth, which get_col_width later sums. The cell is
        /// a DockPanel whose first child is a ShowTipTextBlock, with extra children added by header
        /// name.
        /// </summary>
        public DataGridTemplateColumn TransClomunLayout(string BindTitleProperty, string HeadWidth, object HeadName, Image BindImage = null, string BindImageVisibleProperty = null, object maxLength = null)
        {
            var newaddcol = new DataGridTemplateColumn();
            DataGridColumnHeader _HeaderName = new DataGridColumnHeader();
            TextBlock Tb = new TextBlock() { FontSize = 12, Padding = new Thickness(0), Text = HeadName.ToString() };
            _HeaderName.Content = Tb;
            _HeaderName.SetValue(Control.HorizontalContentAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            _HeaderName.SetValue(Control.VerticalContentAlignmentProperty, System.Windows.VerticalAlignment.Center);
            _HeaderName.SetValue(MinWidthProperty, System.Convert.ToDouble(HeadWidth));
            newaddcol.Header = _HeaderName;
            if (!string.IsNullOrEmpty(HeadWidth))
            {
                newaddcol.MinWidth = System.Convert.ToInt32(HeadWidth);
            }
            DataTemplate dt = new DataTemplate() { DataType = typeof(DockPanel) };
            FrameworkElementFactory dockpanel = new FrameworkElementFactory(typeof(DockPanel));

            // The binding is not set here, because later steps may point titleText at a different
            // element and bind that one instead.
            FrameworkElementFactory titleText = new FrameworkElementFactory(typeof(ShowTipTextBlock));
            Binding textBind = new Binding() { Path = new PropertyPath(BindTitleProperty) };
            titleText.SetValue(TextBlock.FontSizeProperty, 12.0);
            titleText.SetValue(TextBlock.PaddingProperty, new Thickness(0));
            titleText.SetValue(MarginProperty, new Thickness(0));
            dockpanel.SetValue(MarginProperty, new Thickness(0));
            dockpanel.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);

            dockpanel.AppendChild(titleText);

            // For "预期价" a second TextBlock is added and titleText now refers to it, so the binding
            // and alignment below go to it and the first ShowTipTextBlock stays unbound.
            if (HeadName.ToString() == "预期价") //增加一个TextBlock
            {
                titleText = new FrameworkElementFactory(typeof(TextBlock));
                titleText.SetBinding(TextBlock.TextProperty, textBind);
                titleText.SetValue(TextBlock.FontSizeProperty, 12.0);
                titleText.SetValue(TextBlock.PaddingProperty, new Thickness(0));
                titleText.SetValue(MarginProperty, new Thickness(0));
                dockpanel.AppendChild(titleText);
            }
            if (HeadName.ToString() == "日期")
            {
                // The date header shows publish_date through PublishData, which turns "yyyy-MM-dd"
                // into "MM-dd"; its ShowTipTextBlock also stays unbound.
                Binding changeDate = new Binding() { Path = new PropertyPath("publish_date"), Converter = new PublishData() };
                titleText = new FrameworkElementFactory(typeof(TextBlock));
                titleText.SetBinding(TextBlock.TextProperty, changeDate);
                titleText.SetValue(TextBlock.FontSizeProperty, 12.0);
                titleText.SetValue(TextBlock.PaddingProperty, new Thickness(0));
                titleText.SetValue(MarginProperty, new Thickness(0));
                dockpanel.AppendChild(titleText);
            }
            else
            {
                // For every other header the element titleText refers to is left-aligned and bound
                // to BindTitleProperty.
                titleText.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Left);
                titleText.SetBinding(TextBlock.TextProperty, textBind);
            }
            // Only title cells carry the row url in Tag and react to clicks and hover.
            if (HeadName.ToString() == "标题")
            {
                dockpanel.SetBinding(TagProperty, new Binding() { Path = new PropertyPath("url") });
                dockpanel.AddHandler(MouseDownEvent, new MouseButtonEventHandler(FEFMouseDown), false);
                dockpanel.AddHandler(MouseEnterEvent, new MouseEventHandler(FEFMouseEnter), false);
                dockpanel.AddHandler(MouseLeaveEvent, new MouseEventHandler(FEFMouseLeave), false);
            }
            // Date, "预期价" and headers containing "每股收益" are right-aligned; this overrides the left
            // alignment set just above.
            if (HeadName.ToString() == "日期" || HeadName.ToString() == "预期价" || HeadName.ToString().Contains("每股收益"))
            {
                titleText.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            }
            if (BindImage != null)
            {
                FrameworkElementFactory ImageFactory = new FrameworkElementFactory(typeof(Image));

                // Rating cells take both icon and tooltip from grade_change; other icon cells use
                // the fixed image, shown only when res_info.tip is not blank and with the tip as
                // tooltip.
                if (HeadName.ToString() == "评级")
                {
                    var visibleTimeBind = new Binding() { Path = new PropertyPath("grade_info.grade_change"), Converter = new ImageConverter() };
                    ImageFactory.SetBinding(Image.SourceProperty, visibleTimeBind);
                    ImageFactory.SetBinding(ToolTipProperty, new Binding() { Path = new PropertyPath("grade_info.grade_change"), Converter = new ToopTipConverter() });
                    ImageFactory.SetValue(Image.WidthProperty, 10.0);
                }
                else
                {
                    ImageFactory.SetValue(Image.WidthProperty, 10.0);
                    ImageFactory.SetValue(Image.SourceProperty, BindImage.Source);
                    var visibleTimeBind = new Binding() { Path = new PropertyPath("res_info.tip"), Converter = new VisibleConverter() };
                    ImageFactory.SetBinding(VisibilityProperty, visibleTimeBind);
                    ImageFactory.SetBinding(ToolTipProperty, new Binding() { Path = new PropertyPath("res_info.tip") });
                }
                ImageFactory.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));
                dockpanel.AppendChild(ImageFactory);
                // Text and icon both dock left, and LastChildFill is off, so the icon sits right
                // after the text instead of stretching.
                titleText.SetValue(DockPanel.DockProperty, Dock.Left);
                ImageFactory.SetValue(DockPanel.DockProperty, Dock.Left);
                dockpanel.SetValue(DockPanel.LastChildFillProperty, false);
            }

            // Title text keeps the same 360 minimum as its column, while other cells may shrink to
            // nothing.
            if (HeadName.ToString() == "标题")
            {
                titleText.SetValue(MinWidthProperty, 360.0);
            }
            else
            {
                titleText.SetValue(MinWidthProperty, 0.0);
            }
            dt.VisualTree = dockpanel;
            newaddcol.CellTemplate = dt;

            return newaddcol;
        }

        #region 数据连接相关
        public class VisibleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Null, empty or whitespace-only values collapse the element; any other text shows
                // it.
                if (value != null)
                {

                    if (!string.IsNullOrEmpty(value.ToString().Trim()))
                    {
                        return Visibility.Visible;
                    }
                    else
                    {
                        return Visibility.Collapsed;
                    }

                }
                else
                {
                    return Visibility.Collapsed;
                }

            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public class ImageConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                Image img = new Image();

                if (value != null)
                {
                    // The value must look like "code,text" with exactly one comma; its first
                    // character selects the icon, so "3,xyz" gives imageDic["3"] and anything else
                    // gives no icon.
                    img = imageDic.TryGetValue(((string)value).Substring(0, 1), out img) && ((string)value).Split(',').Length == 2 ? img : null;
                }

                // Returns the icon's ImageSource, or null when no icon matched.
                return img?.Source;
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public class ToopTipConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                Image img = new Image();
                string tipName = string.Empty;
                if (value != null)
                {
                    // Uses the same checks as ImageConverter and returns the text after the comma,
                    // so "2,xyz" gives "xyz"; otherwise the tooltip is an empty string.
                    if (imageDic.TryGetValue(((string)value).Substring(0, 1), out img) && ((string)value).Split(',').Length == 2)
                    {
                        tipName = ((string)value).Split(',')[1].ToString();
                    }
                }

                return tipName;
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        public class PublishData : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string dateData = string.Empty;

                if (value != null)
                {
                    // Drops the first five characters, the year and its dash, so a "yyyy-MM-dd"
                    // value shows as "MM-dd".
                    dateData = value.ToString().Remove(0, 5);
                }

                return dateData;
            }
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 评级变动图标
        /// </summary>
        public static Dictionary<string, Image> imageDic = new Dictionary<string, Image>()
        {
            { "0", new WeldalioIconConst("RR_one")},
            { "1", new WeldalioIconConst("RR_one")},
            { "2", new WeldalioIconConst("RR_ping")},
            { "3", new WeldalioIconConst("DrawingGroup.TradeDownArrowGreenImage")},
            { "4", new WeldalioIconConst("DrawingGroup.TradeUpArrowRiseImage")},
        };
        #endregion 
    }
}
