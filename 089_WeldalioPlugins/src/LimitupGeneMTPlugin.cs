/*
 * Shows limit-up statistics for one security in a scrolling WPF panel: counts, a success
 * percentage, next-day behaviour figures, a date range and a list of past limit-up records, with a
 * hover pop-up that draws a historical intraday chart. CreateDefaultLayout builds the panel once,
 * and each value TextBlock carries a GeneField in its Tag; Update_normal_data later fills those
 * TextBlocks by matching the tags against a dictionary built from the parsed reply. Setting
 * Security or calling StartDataFeed clears the display and calls do_request, which fetches the
 * JSON, hands it to update_data, then fetches a trading day to fill the date range. The MCP and
 * IClawContext members do not call the service again; they read back what is on screen, meaning
 * the TextBlock texts and the records grid's DataSource. The layout must exist before any of these
 * run, because they all walk mainPanel's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Context;
using Weldalio.Context.Interface;
using Weldalio.Core;
using Weldalio.Core.Common;
using Weldalio.DataVisualization.Interface;
using Weldalio.Plugin.Interface;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using Weldalio.Table.BaseModel;
using Weldalio.UI.Controls;
using Newtonsoft.Json.Linq;

using Weldalio.UI;
using Weldalio.Context.Interface.MCP;
using LoggerAi = Weldalio.Sdk.LoggerAi;
using ISecuritySettable = Weldalio.Sdk.ModuleModel.ISecuritySettable;
using FieldValueColor = Weldalio.Sdk.ModuleModel.FieldValueColor;
using PageNames = Weldalio.Context.Misc.PageNames;

namespace Weldalio.Plugins
{
    /// <summary>
    /// A docking plugin that implements both the legacy MCP data interface, which returns a flat
    /// JArray, and the action-based IClawContext interface, which returns structured JObjects; both
    /// read the same on-screen state.
    /// </summary>
    public class LimitupGeneMTPlugin : MTPluginBase<LimitupGeneMTOptions, LimitupGeneMTGeneralSettings, LimitupGeneMTSecureSettings>, ISecuritySettable, IShowGene, IMcpComponentInstance, IMcpGetDataInterface, IClawContext
    {
        #region 成员变量

        /// <summary>
        /// Builds the records grid from LimitupData's attributes and the bordered cells of the
        /// next-day grid.
        /// </summary>
        private readonly GridFactory gf;
        private readonly System.Windows.Controls.StackPanel mainPanel;
        /// <summary>
        /// Read only when a separator or the feedback panel is created, so later changes affect
        /// only elements created after the change.
        /// </summary>
        private int _vertical_spacing = 4;
        /// <summary>
        /// Its DataSource is assigned only while isShowGene is true; the MCP readers treat a
        /// missing List&lt;LimitupData&gt; as no records.
        /// </summary>
        private GridModel<LimitupData> thisyear_limitup_Grid;
        /// <summary>
        /// Kept in fields so CosplsedSomeGrid can hide them; the separator at the start of the
        /// statistics rows is not stored and stays visible.
        /// </summary>
        private Separator sepOne, sepTwo, sepThree;
        /// <summary>
        /// Starts collapsed and becomes visible only through SetTbFeedbackVisible.
        /// </summary>
        private readonly TextBlock tb_feedback = new TextBlock { Padding = new Thickness(4) };
        private DockPanel feedbackPanel;
        /// <summary>
        /// Only its Tag, alignment and opacity are set here; no Content is assigned in this class.
        /// </summary>
        private readonly Label lbl = new Label { Tag = "支持折线:半年走势+当天分时走势", HorizontalContentAlignment = HorizontalAlignment.Center, Opacity = 0.4 };
        /// <summary>
        /// Created in the constructor before the layout is built, because InitNextDayGrid adds rows
        /// and columns to this instance and returns it.
        /// </summary>
        private KeyValueGrid nextday_behavior_grid;
        private readonly DockPanel nextday_behavior_panel = new DockPanel { };
        private readonly DockPanel thisYearPanel = new DockPanel { };
        private Thickness padding = new Thickness(2);
        /// <summary>
        /// Stock name from the last reply that deserialized; the MCP outputs use it as a fallback
        /// and in the status report.
        /// </summary>
        private string security_name;
        private Security _security;
        private bool _isShowGene = false;
        /// <summary>
        /// One popup is shared by every record row; ShowPop only retargets and refills it.
        /// </summary>
        private readonly System.Windows.Controls.Primitives.Popup pop = new System.Windows.Controls.Primitives.Popup();
        /// <summary>
        /// Frame around the popup content; it is configured on the first hover only.
        /// </summary>
        private readonly Border db;
        /// <summary>
        /// Holds the popup's title and is cleared and refilled on every hover.
        /// </summary>
        private readonly DockPanel title_panel = new DockPanel();
        /// <summary>
        /// Chart shown in the popup; it is created on the first hover and reused with a new date
        /// and security each time.
        /// </summary>
        private Widget widget = null;

        /// <summary>
        /// Placeholder {0} is the show_all value and {1} is the security code, the same order used
        /// by urlFormat.
        /// </summary>
        private readonly string test_urlFormat = "https://circle.quotes.example/newcircle/group/getLimitUpAna/?code={1}&show_all={0}";
        /// <summary>
        /// do_request fills {0} with "21" and {1} with the current security's Code.
        /// </summary>
        private readonly string urlFormat = "https://circle.quotes.example/circle/group/getLimitUpAna/?code={1}&show_all={0}";

        #endregion

        public override bool isLogicSealMember { get; set; }

        /// <summary>
        /// As in 103's widget form: the grids and the pop-up's frame
        /// are made, the panel is laid out once, and the feedback link shows where the special
        /// config allows it.
        /// </summary>
        public LimitupGeneMTPlugin(IPluginDirectorCommon pluginDirector, string pluginGuid = "")
            : base(pluginDirector, pluginGuid)
        {
            // These fields must be set before CreateDefaultLayout runs: InitNextDayGrid fills
            // nextday_behavior_grid, and the layout places db and mainPanel.
            gf = new GridFactory();
            mainPanel = new System.Windows.Controls.StackPanel { Orientation = Orientation.Vertical };
            db = new Border();
            nextday_behavior_grid = new KeyValueGrid();
            // Collapsed before SetTbFeedbackVisible so the link appears only when the special
            // config enables it.
            tb_feedback.Visibility = Visibility.Collapsed;
            CreateDefaultLayout();
            SetTbFeedbackVisible();
            // The title-bar menu is adjusted on Loaded because DockingLayout is only known once
            // the plugin is hosted.
            Loaded += LimitupGeneMTPlugin_Loaded;
        }

        #region ev-Handlers

        private void LimitupGeneMTPlugin_Loaded(object sender, RoutedEventArgs e)
        {
            // When no docking layout hosts the plugin, the title bar's plugin menu is removed.
            if (DockingLayout == null)
            {
                this.MTPluginTitleBar.PluginMenu = null;
            }
        }

        #endregion

        /// <summary>
        /// Collapses every part except the title, the update-date line, the unnamed first separator
        /// and the four statistic rows. Setting _vertical_spacing to 0 does not change the margins
        /// of separators that already exist.
        /// </summary>
        private void CosplsedSomeGrid()
        {
            thisyear_limitup_Grid.Visibility = Visibility.Collapsed;
            nextday_behavior_grid.Visibility = Visibility.Collapsed;
            this.nextday_behavior_panel.Visibility = Visibility.Collapsed;
            this.thisYearPanel.Visibility = Visibility.Collapsed;
            sepOne.Visibility = Visibility.Collapsed;
            sepTwo.Visibility = Visibility.Collapsed;
            lbl.Visibility = Visibility.Collapsed;
            sepThree.Visibility = Visibility.Collapsed;
            _vertical_spacing = 0;
            this.feedbackPanel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Setter rules: the same or an invalid security is ignored, and the previous one is kept.
        /// A new one updates the docking name, but the data is requested only when the plugin is
        /// visible and, if it is hosted in a TabItem, only when that tab is selected.
        /// </summary>
        public Security Security
        {
            get => _security;
            set
            {
                if (_security == value)
                {
                    return;
                }
                if (Security.IsNullOrBad(value))
                {
                    return;
                }
                _security = value;

                // Runs before the visibility checks, so the title follows the new security even
                // while the plugin is hidden.
                IDockingWidgetExtension.DefaultGetNameAsync(this);
                if (!IsVisible)
                {
                    return;
                }

                if (Parent is TabItem && !(Parent as TabItem).IsSelected)
                {
                    return;
                }

                // StopDataFeed clears the old stock's values first, so they are not shown while
                // the new request is pending.
                StopDataFeed();
                do_request();
            }
        }

        /// <summary>
        /// Only false changes the layout, by collapsing the detail parts. True only lets
        /// update_data and clear_data assign the records grid's DataSource.
        /// </summary>
        public bool isShowGene
        {
            get => _isShowGene;
            set
            {
                _isShowGene = value;
                if (!_isShowGene)
                {
                    CosplsedSomeGrid();
                }
            }
        }

        /// <summary>
        /// Shows the feedback link when Helpers.GetSpecialConfig returns true for
        /// Functions.OpenCountryFuture; nothing in this class hides it again.
        /// </summary>
        public void SetTbFeedbackVisible()
        {
            if (Helpers.GetSpecialConfig(Functions.OpenCountryFuture, true))
            {
                tb_feedback.Visibility = Visibility.Visible;
            }
        }

        #region Methods

        /// <summary>
        /// Builds the whole panel into mainPanel and makes a scroll viewer around it the plugin
        /// content. Each call appends another full set of children to mainPanel, so it runs once,
        /// from the constructor.
        /// </summary>
        public void CreateDefaultLayout()
        {
            this.pop.IsOpen = false;

            // 涨停基因
            var gene_panel = new DockPanel();
            // Title line: a resource text, then the stock-name field TextBlock filled by
            // Update_normal_data, then a literal ")".
            var textblock_dynamic = new TextBlock() { Padding = padding };
            textblock_dynamic.SetResourceReference(TextBlock.TextProperty, "LimitupGene.LimitupGene");
            var textblock_stock_name_field = MakeFieldTextblock(GeneFields.field_stock_name);
            textblock_stock_name_field.Padding = padding;
            gene_panel.AddChild(textblock_dynamic, Dock.Left);
            gene_panel.AddChild(textblock_stock_name_field, Dock.Left);
            gene_panel.AddChild(new TextBlock() { Text = ")", Padding = padding }, Dock.Left);

			// 最新数据更新时间
            DockPanel update_at_panel = new DockPanel();
            var textblock_dynamic_update = new TextBlock();
            textblock_dynamic_update.SetResourceReference(TextBlock.TextProperty, "LimitupGene.LastestDate");
            // Date-range line: field_last_year, then "-", then field_updated_at. Only do_request
            // sets these two fields; clear_data leaves them as they are.
            var textblock_last_yeat_field = MakeFieldTextblock(GeneFields.field_last_year);
            var textblock_updated_field = MakeFieldTextblock(GeneFields.field_updated_at);
            update_at_panel.AddChild(textblock_dynamic_update, Dock.Left);
            update_at_panel.AddChild(textblock_last_yeat_field, Dock.Left);
            update_at_panel.AddChild(new TextBlock() { Text = "-" }, Dock.Left);
            update_at_panel.AddChild(textblock_updated_field, Dock.Left);
            update_at_panel.AddChild(new TextBlock() { Text = ")" }, Dock.Left);

			//涨停基因
			sepThree = createSepararot();

			// Statistic rows added in this order; after CosplsedSomeGrid all of them stay visible
			// except sepThree.
			List<UIElement> visiblePanel = new();
			visiblePanel.Add(createSepararot());
            visiblePanel.Add(ToDockPanel("LimitupGene.LimitupTimes", GeneFields.field_limitup_times));
			visiblePanel.Add(ToDockPanel("LimitupGene.FyzLimitupTimes", GeneFields.field_fyz_limitup_times));
			visiblePanel.Add(ToDockPanel("LimitupGene.HitTimes", GeneFields.field_hit_times));
			// This value is computed from hit_times and natural_limitup_times in BuildDicionary,
			// not read from the reply.
			visiblePanel.Add(ToDockPanel("LimitupGene.SuccessPercent", GeneFields.field_success_percent));
            visiblePanel.Add(sepThree);

			// nextday_behavior
			var textblock_dynamic_behavior = new TextBlock() { Padding = padding };
			textblock_dynamic_behavior.SetResourceReference(TextBlock.TextProperty, "LimitupGene.NextdayBehavior");
			nextday_behavior_panel.AddChild(textblock_dynamic_behavior, Dock.Left);
			var textblock_dynamic_this_year = new TextBlock() { Padding = padding };
			// Information icon whose tooltip is the disclaimer resource. FindResource throws if
			// the key is missing, unlike the SetResourceReference calls elsewhere.
			var img = new Label { Margin = new Thickness(3, 1, 0, 0), Padding = new Thickness(0), Height = 16, BorderThickness = ThickNessHelper.zero, Background = Brushes.Transparent, Content = new WeldalioIcon("DrawingGroup.About"), ToolTip = FindResource("LimitupGene.Disclaimer") };
			textblock_dynamic_this_year.SetResourceReference(TextBlock.TextProperty, "LimitupGene.NearlyStopAnalysis");
            thisYearPanel.AddChild(textblock_dynamic_this_year, Dock.Left);
            thisYearPanel.Children.Add(img);

            // Its top margin takes _vertical_spacing at construction time, which is 4.
            feedbackPanel = new DockPanel();
            tb_feedback.SetResourceReference(TextBlock.TextProperty, "LimitupGene.FeedBack");
            // Clicking the text opens the SDK feedback window; the hand cursor is set on
            // MouseEnter.
            tb_feedback.MouseDown += (s, e) =>
            {
                Weldalio.Sdk.Helpers.ShowFeedbackWindow();
            };
            tb_feedback.MouseEnter += (s1, e1) =>
            {
                tb_feedback.Cursor = Cursors.Hand;
            };
            feedbackPanel.AddChild(tb_feedback, Dock.Left);
            feedbackPanel.Margin = new Thickness(0, _vertical_spacing, 0, 0);

			// The order of children matters to readers: Update_normal_data and the MCP methods
			// walk mainPanel.Children directly, and only DockPanel or KeyValueGrid children are
			// searched for tagged TextBlocks.
			this.mainPanel.Children.Add(gene_panel);
			this.mainPanel.Children.Add(update_at_panel);
            foreach (var uielement in visiblePanel)
            {
                this.mainPanel.Children.Add(uielement);
            }

			this.mainPanel.Children.Add(nextday_behavior_panel);
            // Fills the grid created in the constructor and returns the same instance, so the
            // field and the added child are the same object.
            this.nextday_behavior_grid = InitNextDayGrid();
            this.mainPanel.Children.Add(this.nextday_behavior_grid);

            sepTwo = createSepararot();
            this.mainPanel.Children.Add(sepTwo);

            // 近x年涨停
            thisyear_limitup_Grid = this.gf.GridForEx<LimitupData>() as GridModel<LimitupData>;
            // The first rule matches every row. It sets the background, opens the chart popup on
            // hover, closes it on leave, and navigates to the quotation page on click.
            thisyear_limitup_Grid.WhenTodoWhat.Add(
                data => { return true; },
                (row) =>
                {
                    row.SetBackgroundKey(BrushKeys.F1);
                    row.MouseEnter += ShowPop;
                    row.MouseLeave += (sender, e) => { this.pop.IsOpen = false; };
                    row.MouseLeftButtonDown += (sender, e) =>
                    {
                        // Reads the first TextBlock in the row's first cell, the date column
                        // (Order 1), which update_data has rewritten to yyyy/MM/dd. A row showing
                        // no date does nothing.
                        var datetime = (sender as Grid).Children[0].FindLogicChildren<TextBlock>().FirstOrDefault();
                        if (datetime != null && !string.IsNullOrEmpty(datetime.Text))
                        {
                            // Switches the application's current security to this plugin's
                            // security first, so the quotation page opened next shows that stock.
                            var ea = new KeyboardElfResultCastArgs()
                            {
                                new_security = Security,
                                from_type = where_from_type.other
                            };
                            // This two-step navigation is repeated in ExecuteGotoQuotePage; a
                            // change to one should be made to the other.
                            ConsoleCommands.keyboard_elf_result_cast.command.Execute(ea, Application.Current.MainWindow);

                            // The special candle security, together with location_time in
                            // extra_params, asks the quotation page to position its K-line on the
                            // clicked date. DateTime.Parse uses the current culture.
                            var ea1 = new KeyboardElfResultCastArgs()
                            {
                                new_security = new Security("SPECIAL", "CANDLE"),
                                from_type = where_from_type.other,
                                extra_params = new Dictionary<string, object>
                                {
                                    { "location_time", DateTime.Parse(datetime.Text) }
                                }
                            };
                            ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, ea1);
                        }
                    };
                }
            );
            // Rows whose desc is the limit-up label also get BrushKeys.F2; they match the first
            // rule too, so they have the hover and click handlers as well.
            thisyear_limitup_Grid.WhenTodoWhat.Add(
                data => { return data.desc == "涨停板"; },
                (row) => { row.SetBackgroundKey(BrushKeys.F2); }
            );

            this.mainPanel.Children.Add(thisYearPanel);
            this.mainPanel.Children.Add(thisyear_limitup_Grid);

			sepOne = createSepararot();

            this.mainPanel.Children.Add(sepOne);
            this.mainPanel.Children.Add(this.lbl);

			this.mainPanel.Children.Add(feedbackPanel);

			this.mainPanel.Margin = new Thickness(4, 2, 4, 0);
            // Horizontal scrolling is hidden and vertical scrolling appears only when the content
            // overflows.
            var scroll = new ScrollViewerNonSpace() { HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            scroll.Content = this.mainPanel;
            scroll.SetFontSizeKey(FontKeys.Normal);
            this.MTPluginContent = scroll;
        }

        /// <summary>
        /// Makes a two-column grid with one 22-pixel row per entry of GeneFields.fileds_nextday.
        /// The left cell holds the resource label and the right cell holds the value TextBlock,
        /// tagged for Update_normal_data. With n fields this adds 2n bordered cells.
        /// </summary>
        private KeyValueGrid InitNextDayGrid()
        {
            var len = GeneFields.fileds_nextday.Count;
            // 初始化行列
            Helpers.LoopAction(2, () => nextday_behavior_grid.ColumnDefinitions.Add(new ColumnDefinition()));
            Helpers.LoopAction(len, () => nextday_behavior_grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(22) }));

            for (int i = 0; i < len; i++)
            {
                //如下是增加表格边框
                var leftChild = new TextBlock() { HorizontalAlignment = HorizontalAlignment.Center };
                leftChild.SetResourceReference(TextBlock.TextProperty, GeneFields.fileds_nextday[i].ShowTextKey);
                leftChild.SetFontSizeKey(FontKeys.Smaller);
                var rightChild = MakeFieldTextblock(GeneFields.fileds_nextday[i]);
                rightChild.HorizontalAlignment = HorizontalAlignment.Center;
                rightChild.SetFontSizeKey(FontKeys.Smaller);

                // CreatDefaultBorder receives the cell's column and row along with the grid's row
                // and column counts.
                var borderLeft = gf.CreatDefaultBorder(leftChild, 0, i, len, 2);
                var borderRight = gf.CreatDefaultBorder(rightChild, 1, i, len, 2);

                Grid.SetColumn(borderLeft, 0);
                Grid.SetRow(borderLeft, i);
                Grid.SetColumn(borderRight, 1);
                Grid.SetRow(borderRight, i);

                // AddElement receives the same column and row that Grid.SetColumn and Grid.SetRow
                // set just above.
                nextday_behavior_grid.AddElement(borderLeft, 0, i, 1, 1);
                nextday_behavior_grid.AddElement(borderRight, 1, i, 1, 1);
            }
            return nextday_behavior_grid;
        }

        /// <summary>
        /// Builds one record cell into a caller's grid: the date over a thin separator over desc. A
        /// cell gets a right border only in the last column, so neighbouring cells share one line.
        /// A non-empty date adds a click that opens the quotation page at that date.
        /// </summary>
        public static void setGridChildren(Grid grid, LimitupData data, int row, int column)
        {
            var border = new Border() { Padding = ThickNessHelper.zero, Margin = ThickNessHelper.zero };
            border.SetBorderBrushKey(BrushKeys.L2);
            border.BorderThickness = new Thickness(1, 1, 0, 1);
            if (column == grid.ColumnDefinitions.Count - 1)
            {
                border.BorderThickness = new Thickness(1, 1, 1, 1);
            }

            var stack = new System.Windows.Controls.StackPanel { Orientation = Orientation.Vertical };
            // 时间
            var date = new TextBlock() { Text = NullNum(data.date, DataType.datetime) };
            date.HorizontalAlignment = HorizontalAlignment.Stretch;
            date.TextAlignment = TextAlignment.Center;
            date.VerticalAlignment = VerticalAlignment.Stretch;
            date.SetFontSizeKey(FontKeys.Smaller);
            var desc = new TextBlock() { Text = NullNum(data.desc?.ToString(), DataType.content) };
            desc.HorizontalAlignment = HorizontalAlignment.Stretch;
            desc.TextAlignment = TextAlignment.Center;
            // The limit-up label gets a highlighted background and the rise colour. Other text
            // uses the fall colour only if it contains "-", so "6.19" shows as a rise and "-2.10"
            // as a fall.
            if (desc.Text == "涨停板")
            {
                stack.SetBackgroundKey(BrushKeys.F2);
                desc.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (desc.Text.Contains("-"))
            {
                desc.SetForegroundKey(BrushKeys.DataFall);
            }
            else
            {
                desc.SetForegroundKey(BrushKeys.DataRise);
            }

            stack.Children.Add(date);
            var separator = new Separator { Margin = ThickNessHelper.zero };
            separator.SetBackgroundKey(BrushKeys.L2);
            stack.Children.Add(separator);
            stack.Children.Add(desc);

            // The handler is attached only for a real date, so the "--" placeholder is never
            // parsed. It reads the date back from the first child of the cell's StackPanel.
            if (!string.IsNullOrEmpty(data.date))
            {
                border.MouseLeftButtonDown += (sender, e) =>
                {
                    (sender as Border).Cursor = Cursors.Hand;
                    var date_tmp = (((sender as Border).Child as System.Windows.Controls.StackPanel).Children[0] as TextBlock).Text;
                    var datetime = DateTime.Parse(date_tmp);
                    var ea = new KeyboardElfResultCastArgs()
                    {
                        new_security = new Security("SPECIAL", "CANDLE"),
                        from_type = where_from_type.other,
                        extra_params = new Dictionary<string, object>()
                    };
                    ea.extra_params.Add("location_time", datetime);
                    ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, ea);
                };
            }

            border.Child = stack;
            grid.Children.Add(border);
            Grid.SetColumn(border, column);
            Grid.SetRow(border, row);
        }

        /// <summary>
        /// Hover handler for a record row. It creates the chart once, reads the row's date and
        /// builds a title. It switches the chart into history mode for that date, sets the
        /// security, restarts its feed, then opens the popup to the left of the row. The first cell
        /// must be a Border whose Child is the date TextBlock; otherwise a cast yields null and the
        /// handler throws.
        /// </summary>
        private void ShowPop(object sender, MouseEventArgs args)
        {
            if (widget == null)
            {
                this.widget = Helpers.MakeChartNumber01(ChartGroupBarTypes.BarLeft);
                widget.IsHitTestVisible = false;
            }
            var grid = sender as Grid;
            grid.Cursor = Cursors.Hand;
            var dt_txt = ((grid.Children[0] as Border).Child as TextBlock).Text;
            var date = DateTime.Parse(dt_txt);

            title_panel.Children.Clear();
            // The escaped slashes in "yyyy\\/MM\\/dd" stay literal whatever the culture's date
            // separator is. The weekday name comes from the current culture, and the whole title
            // goes through the language lookup.
            title_panel.Children.Add(new TextBlock() { Text = Weldalio.UI.Theme.Languages.GetCurrentLanguageText("历史分时-" + date.ToString("yyyy\\/MM\\/dd") + " " + System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(date.DayOfWeek), false, false), Padding = new Thickness(3, 3, 3, 3) });
			// History mode and the security are set before RestartDataFeed, so the restarted feed
			// loads the intraday data of the hovered day for the right stock.
			var args1 = new HistoryTrendEventArgs { IsHistoryTrend = true, HistoryDate = date };
			(((widget as Decorator).Child as IChartGroupGetable).CurrentChartGroup as IHistoryTrendOverlap).OnHistoryStatusChanged(args1);

			(widget as ISecuritySettable).Security = _security;
			(((widget as Decorator).Child as IChartGroupGetable).CurrentChartGroup as Widget).RestartDataFeed();
            // The popup's frame and layout are built on the first hover only; later hovers reuse
            // them, and the title panel and chart are updated in place.
            if (pop.Child == null)
            {
                DockPanel dockpanel = new DockPanel { };
                title_panel.SetBackgroundKey(BrushKeys.F1);
                dockpanel.AddChild(title_panel, Dock.Top);
                dockpanel.AddChild(widget, Dock.Top);
                db.SetBorderBrushKey(BrushKeys.L4);
                db.BorderThickness = new Thickness(1);
                db.Child = dockpanel;
                pop.Child = db;
            }
            pop.PlacementTarget = grid;
            pop.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            pop.IsOpen = true;
        }

        enum DataType
        {
            datetime,
            content,
        }

        /// <summary>
        /// Turns null or empty into "--" for both types. A datetime must be exactly yyyyMMdd, with
        /// surrounding spaces allowed, and becomes yyyy/MM/dd; content is returned unchanged.
        /// </summary>
        private static string NullNum(string num, DataType type)
        {
            if (type == DataType.datetime)
            {
                if (string.IsNullOrEmpty(num))
                {
                    return "--";
                }
                return DateTime.ParseExact(num, "yyyyMMdd", null, System.Globalization.DateTimeStyles.AllowWhiteSpaces).ToString("yyyy\\/MM\\/dd");
            }
            else if (type == DataType.content)
            {
                if (string.IsNullOrEmpty(num))
                {
                    return "--";
                }
                return num;
            }
            return num;
        }

        /// <summary>
        /// The margin takes the current _vertical_spacing above and below.
        /// </summary>
        private Separator createSepararot()
        {
            var separator = new Separator { Margin = new Thickness(0, _vertical_spacing, 0, _vertical_spacing) };
            return separator;
        }

        /// <summary>
        /// The Tag is the only link between a TextBlock and its field; Update_normal_data and the
        /// MCP readers find values by this Tag.
        /// </summary>
        private static TextBlock MakeFieldTextblock(GeneField genefiled)
        {
            var textblock_field = new TextBlock() { Tag = genefiled };
            return textblock_field;
        }

        /// <summary>
        /// The parameter gf hides the GridFactory field of the same name within this method.
        /// </summary>
        private DockPanel ToDockPanel(string content_key, GeneField gf)
        {
            var dock_panel = new DockPanel();

            var leftText = new TextBlock() { Padding = padding };
            leftText.SetResourceReference(TextBlock.TextProperty, content_key);
            dock_panel.AddChild(leftText, Dock.Left);

            var rightText = new TextBlock { VerticalAlignment = VerticalAlignment.Center };
            rightText.Tag = gf;
            dock_panel.AddChild(rightText, Dock.Left);
            return dock_panel;
        }

        /// <summary>
        /// Only percentage is handled, appending "%" to the value's default text, for example 71.43
        /// → "71.43%". Any other type gives an empty string.
        /// </summary>
        private static string Format(object value, ValueType type)
        {
            string result = string.Empty;
            if (type == ValueType.percentage)
            {
                result = value + "%";
            }
            return result;
        }

        /// <summary>
        /// Variant of BuildDicionary for the numeric DataTest reply. Next-day values are formatted
        /// as percentages, and a missing natural_limitup_times is written back into data as 0.
        /// Dictionary.Add throws if the same field appears twice.
        /// </summary>
        private Dictionary<GeneField, FieldValue> BuildTestDicionary(DataTest data)
        {
            var dataDitionary = new Dictionary<GeneField, FieldValue>();
            if (data != null)
            {
                dataDitionary.Add(GeneFields.field_id, new FieldValue(data.id));
                dataDitionary.Add(GeneFields.field_stock_code, new FieldValue(data.stock_code));
                dataDitionary.Add(GeneFields.field_stock_name, new FieldValue(data.stock_name));
                dataDitionary.Add(GeneFields.field_limitup_times, new FieldValue(data.limitup_times));
                dataDitionary.Add(GeneFields.field_hit_times, new FieldValue(data.hit_times));
                dataDitionary.Add(GeneFields.field_fyz_limitup_times, new FieldValue(data.natural_limitup_times));
                foreach (var fileds_nextday in GeneFields.fileds_nextday)
                {
                    // Only FieldIDs 7 to 10 are mapped; other next-day fields get no entry, so
                    // their TextBlocks keep their previous text.
                    switch (fileds_nextday.FieldID)
                    {
                        case 7:
                            dataDitionary.Add(fileds_nextday, new FieldValue(Format(data.high_probability, ValueType.percentage)));
                            break;
                        case 8:
                            dataDitionary.Add(fileds_nextday, new FieldValue(Format(data.average_openincome, ValueType.percentage)));
                            break;
                        case 9:
                            dataDitionary.Add(fileds_nextday, new FieldValue(Format(data.nextday_rise_rate, ValueType.percentage)));
                            break;
                        case 10:
                            dataDitionary.Add(fileds_nextday, new FieldValue(Format(data.avg_rise_rate, ValueType.percentage)));
                            break;
                    }
                }
                dataDitionary.Add(GeneFields.field_created_at, new FieldValue(data.created_at));

				// Success rate = natural limit-ups / (hits + natural limit-ups) × 100. For
				// example, 6 natural and 2 hits give 600 / 8 = "75.00%". When the total is 0, an
				// empty FieldValue is stored instead of dividing.
				try
				{
					if (!data.natural_limitup_times.HasValue)
						data.natural_limitup_times = 0;

					int total = data.hit_times + data.natural_limitup_times.Value;
					bool bZero = false;
					string percent = "";
					if (total == 0)
					{
						bZero = true;
					}
					else
					{
						percent = ((double)data.natural_limitup_times.Value * 100 / total).ToString("f2") + "%";
					}
					if (bZero) { dataDitionary.Add(GeneFields.field_success_percent, new FieldValue()); }
					else { dataDitionary.Add(GeneFields.field_success_percent, new FieldValue(percent)); }

				}
				catch (Exception e)
				{
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "BuildTestDicionary" }, e);
                }
			}
			return dataDitionary;
		}

        /// <summary>
        /// The service's "-1.00" and an empty string both become an empty FieldValue rather than a
        /// displayed number.
        /// </summary>
        private static FieldValue GetGridValue(string value)
        {
            if (value == "-1.00" || string.IsNullOrEmpty(value))
                return new FieldValue();

            return new FieldValue(value);
        }

        /// <summary>
        /// Turns a Data reply into field values for Update_normal_data. Count fields are taken as
        /// they are, next-day strings pass through GetGridValue, and the success rate is computed.
        /// Unlike the test variant, the percentage text has no "%"; any unit comes from the field's
        /// ExtendUnit when shown.
        /// </summary>
        private Dictionary<GeneField, FieldValue> BuildDicionary(Data data)
        {
            var dataDitionary = new Dictionary<GeneField, FieldValue>();
            if (data != null)
            {
                dataDitionary.Add(GeneFields.field_id, new FieldValue(data.id));
                dataDitionary.Add(GeneFields.field_stock_code, new FieldValue(data.stock_code));
                dataDitionary.Add(GeneFields.field_stock_name, new FieldValue(data.stock_name));
                dataDitionary.Add(GeneFields.field_limitup_times, new FieldValue(data.limitup_times));
                dataDitionary.Add(GeneFields.field_hit_times, new FieldValue(data.hit_times));
                dataDitionary.Add(GeneFields.field_fyz_limitup_times, new FieldValue(data.natural_limitup_times));
                foreach (var fileds_nextday in GeneFields.fileds_nextday)
                {
                    switch (fileds_nextday.FieldID)
                    {
                        case 7:
                            dataDitionary.Add(fileds_nextday, GetGridValue(data.high_probability));
                            break;
                        case 8:
                            dataDitionary.Add(fileds_nextday, GetGridValue(data.average_openincome));
                            break;
                        case 9:
                            dataDitionary.Add(fileds_nextday, GetGridValue(data.nextday_rise_rate));
                            break;
                        case 10:
                            dataDitionary.Add(fileds_nextday, GetGridValue(data.avg_rise_rate));
                            break;
                    }
                }
                dataDitionary.Add(GeneFields.field_created_at, new FieldValue(data.created_at));

				try
				{
					// For example, 6 natural limit-ups and 2 hits give "75.00". For the empty Data
					// that clear_data passes, both are 0, so the total is 0 and an empty value is
					// stored.
					int total = data.hit_times + data.natural_limitup_times;
					bool bZero = false;
					string percent = "";
					if (total == 0)
					{
						bZero = true;
					}
					else
					{
						percent = ((double)data.natural_limitup_times * 100 / total).ToString("f2");
					}
					if (bZero) { dataDitionary.Add(GeneFields.field_success_percent, new FieldValue()); }
					else { dataDitionary.Add(GeneFields.field_success_percent, new FieldValue(percent)); }

				}
				catch (Exception e)
				{
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "BuildDicionary" }, e);
				}
			}
			return dataDitionary;
		}

		/// <summary>
		/// Walks mainPanel's DockPanel and KeyValueGrid children and updates each tagged TextBlock
		/// whose field is in data. Fields missing from data keep their text, which is how
		/// do_request updates only the two date fields. A fixed Color key takes precedence over
		/// RenderColor, and RenderColor is resolved against the current Security.
		/// </summary>
		private void Update_normal_data(Dictionary<GeneField, FieldValue> data)
		{
            foreach (var dockpanel in mainPanel.Children)
            {
                if (!(dockpanel is DockPanel || dockpanel is KeyValueGrid)) continue;
                foreach (var textblock in (dockpanel as Panel).FindLogicChildren<TextBlock>())
                {
                    var tag = textblock.Tag;
                    if (tag is GeneField)
                    {
                        GeneField gf = tag as GeneField;
                        FieldValue value;
                        if (data.TryGetValue(gf, out value))
                        {
                            if (!string.IsNullOrEmpty(gf.Color))
                            {
                                textblock.SetForegroundKey(gf.Color);
                            }
                            else if (gf.RenderColor != FieldValueColor.None)
                            {
                                var colorKey = FieldColorKeyCoverter.Convert(Security, gf, new Dictionary<Field, object>()
                                {
                                    { gf, value.value }
                                }, gf.RenderColor, FieldColorKeyCoverter.ConvertStatus.NotSystemSet);
                                textblock.SetForegroundKey(colorKey);
                            }
                            // The unit is appended only to a value that is not bad. If ExtendUnit
                            // were "%", the value "75.00" would show as "75.00%", while an empty
                            // value shows without it.
                            textblock.Text = !string.IsNullOrEmpty(gf.ExtendUnit) && !value.IsBad ? value.ToString() + gf.ExtendUnit : value.ToString();
                        }
                    }
                }
            }
        }

        #region ICrucialPlugin

        /// <summary>
        /// Market changes need no handling here; data follows Security alone.
        /// </summary>
        public override void MarketChanged(string market)
        {
        }

        #region Data

        /// <summary>
        /// 数据参数
        /// </summary>
        public class Data
        {
            public int id { get; set; }
            public string stock_code { get; set; }
            public string stock_name { get; set; }
            public int limitup_times { get; set; }
            public int natural_limitup_times { get; set; }//natural_limitup_times
            public string high_probability { get; set; } //high_probability
            public string average_openincome { get; set; }//average_openincome
            public int hit_times { get; set; }
            public string nextday_rise_rate { get; set; }//nextday_rise_rate
            public string avg_rise_rate { get; set; }
            public string updated_at { get; set; }
            public string created_at { get; set; }

            public string limitup_data { get; set; } = string.Empty;


        }
        /// <summary>
        /// Same reply with numeric next-day values and a nullable natural_limitup_times, read
        /// through BuildTestDicionary when update_data is called with istest true.
        /// </summary>
        public class DataTest
        {
            public int id { get; set; }
            public string stock_code { get; set; }
            public string stock_name { get; set; }
            public int limitup_times { get; set; }
            public int? natural_limitup_times { get; set; }//natural_limitup_times
            public double high_probability { get; set; } //high_probability
            public double average_openincome { get; set; }//average_openincome
            public int hit_times { get; set; }
            public double nextday_rise_rate { get; set; }//nextday_rise_rate
            public double avg_rise_rate { get; set; }
            public string limitup_data { get; set; }
            public DateTime created_at { get; set; }
            public DateTime updated_at { get; set; }
        }

        #endregion

        #region LimitupData

        /// <summary>
        /// Converter for desc. A null token gives null, a string is returned as is, a number
        /// becomes its raw text plus "%", and any other token raises JsonException. It only reads;
        /// Write throws.
        /// </summary>
        public class MuliplyConvert : JsonConverter<object>
        {

            public override bool CanConvert(System.Type typeToConvert)
            {
                return true;
            }
            /// <summary>
            /// A null type throws ArgumentException. For a value type that is not generic,
            /// GetGenericTypeDefinition throws InvalidOperationException.
            /// </summary>
            public static bool IsNullableType(System.Type t)
            {
                if (t == null)
                {
                    throw new System.ArgumentException("t should not be null", nameof(t));
                }
                return t.BaseType.FullName == "System.ValueType" && t.GetGenericTypeDefinition() == typeof(System.Nullable<>);
            }


            public override System.Object Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
            {
                try
                {
                    if (reader.TokenType == JsonTokenType.Null)
                    {
                        return null;
                    }
                    else if (reader.TokenType == JsonTokenType.String)
                    {
                        return reader.GetString();
                    }
                    else if (reader.TokenType == JsonTokenType.Number)
                    {
                        // ValueSpan holds the number's bytes exactly as sent, so 6.10 stays
                        // "6.10%" rather than being reformatted by a numeric parse.
                        return Encoding.UTF8.GetString(reader.ValueSpan.ToArray()) + "%"; //以百分比的形式显示
                    }
                }
                catch (Exception e)
                {
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "Read" }, e);
                    throw new JsonException();
                }
                throw new JsonException();
            }
            public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// One record row. date and reason become grid columns with Order 1 and 3, and reason is
        /// limited to 5 words. desc has no column but decides the highlight and the isLimitup flag.
        /// </summary>
        [Grid(RowHeight = 22, FontSize = "")]
        public class LimitupData
        {
            [GridColumn(Order = 1, BingdingFieldID = 16u, Width = 35, UnitType = GridUnitType.Star, HorizontalAlignment = HorizontalAlignment.Center, HeaderText = "日期")]
            public string date { get; set; }
            [JsonConverter(typeof(MuliplyConvert))]
            public string desc { get; set; }
            [GridColumn(Order = 3, BingdingFieldID = 18u, Width = 35, UnitType = GridUnitType.Star, HorizontalAlignment = HorizontalAlignment.Center, HeaderText = "涨停分析", MaxWords = 5)]
            public string reason { get; set; }
        }

        #endregion

        /// <summary>
        /// This private enum hides System.ValueType inside the class, so Format's parameter type is
        /// this enum.
        /// </summary>
        private enum ValueType
        {
            percentage,
        }

        /// <summary>
        /// In debug mode the built-in reply is used, and the dates are derived from today instead
        /// of a trading-day request. Otherwise it fetches the stock's data, drops the reply if the
        /// security changed meanwhile, fills the panel, then fetches the trading day for the date
        /// range.
        /// </summary>
        private async void do_request()
        {
            if (NewProtocol.IsDebugMode)
            {
                string test_reply = "{\"err_code\":0,\"err_msg\":\"\",\"data\":{\"id\":3450,\"stock_code\":\"002913\",\"stock_name\":\"奥士康\",\"limitup_times\":7,\"hit_times\":2,\"natural_limitup_times\":6,\"nextday_rise_rate\":\"85.71\",\"avg_rise_rate\":\"3.18\",\"high_probability\":\"71.43\",\"average_openincome\":\"2.21\",\"limitup_data\":\"[{\\\"date\\\":\\\"20220715\\\",\\\"desc\\\":\\\"涨停板\\\",\\\"reason\\\":\\\"富士康产业链+小米产业链\\\"},{\\\"date\\\":\\\"20180308\\\",\\\"desc\\\":\\\"涨停板\\\",\\\"reason\\\":\\\"富士康产业链+小米产业链\\\"},{\\\"date\\\":\\\"20180424\\\",\\\"desc\\\":\\\"涨停板\\\",\\\"reason\\\":\\\"超跌反弹\\\"},{\\\"date\\\":\\\"20180614\\\",\\\"desc\\\":\\\"涨停板\\\",\\\"reason\\\":\\\"高送转预期\\\"},{\\\"date\\\":\\\"20180820\\\",\\\"desc\\\":\\\"涨停板\\\",\\\"reason\\\":\\\"业绩预增\\\"},{\\\"date\\\":\\\"20181022\\\",\\\"desc\\\":\\\"涨停板\\\",\\\"reason\\\":\\\"次新股\\\"},{\\\"date\\\":\\\"20181115\\\",\\\"desc\\\":\\\"涨停板\\\",\\\"reason\\\":\\\"高送转预期\\\"},{\\\"date\\\":\\\"20180606\\\",\\\"desc\\\":\\\"6.19\\\",\\\"reason\\\":null},{\\\"date\\\":\\\"20180821\\\",\\\"desc\\\":\\\"6.29\\\",\\\"reason\\\":null}]\",\"created_at\":\"2017-11-29 17:34:24\",\"updated_at\":\"2019-01-07 04:20:24\"}}";
                update_data(test_reply, false);

                // updated_at is yesterday and last_year is one year before that; AddYears maps 29
                // February to 28 February.
                DateTime dt = DateTime.Now;
                // 更新时间
                DateTime lastday = dt.AddDays(-1);
                // 近一年时间
                DateTime lastyear = lastday.AddYears(-1);
                Update_normal_data(new Dictionary<GeneField, FieldValue>()
                {
                    { GeneFields.field_updated_at, new FieldValue(lastday.ToString("yyyyMMdd")) },
                    { GeneFields.field_last_year, new FieldValue(lastyear.ToString("yyyyMMdd")) }
                });
                return;
            }

            // The security is captured before the await, so a reply that arrives after the user
            // switched stocks is discarded and cannot overwrite the newer stock's panel.
            var requestSecurity = this._security;
            var xmlreply = await Globals.HttpGetStringAsync(string.Format(urlFormat, "21", requestSecurity.Code), false);
            if (requestSecurity != this._security)
            {
                return;
            }

            update_data(xmlreply, false);



            // This request does not depend on the security and is not checked for staleness; it
            // only sets the date range.
            var replay1 = await Globals.HttpGetStringAsync("http://sp.quotes.example/api/tradeday/get/", false);
            try
            {
                // The date is the first element of the "result" array, found by plain text search;
                // 11 is the length of the searched pattern. Too few characters left, or digits
                // that are not a valid yyyyMMdd, throw, and the catch reports it.
                int index1 = replay1.IndexOf("\"result\":[\"");
                if (index1 > 0)
                {
                    string date = replay1.Substring(index1 + 11, 8);
                    if (date.Length == 8)
                    {
                        //更新时间
                        DateTime dt = DateTime.ParseExact(date, "yyyyMMdd", System.Globalization.CultureInfo.CurrentCulture);   
                        // The same derivation as the debug branch: the day before the trading
                        // date, and one year before that.
                        DateTime updated_date = dt.AddDays(-1);
                        DateTime updated_year = updated_date.AddYears(-1);

                        Update_normal_data(new Dictionary<GeneField, FieldValue>()
                        {
                            { GeneFields.field_updated_at, new FieldValue(updated_date.ToString("yyyyMMdd")) },
                            { GeneFields.field_last_year, new FieldValue(updated_year.ToString("yyyyMMdd")) }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "do_request" }, ex);
            }
        }

        /// <summary>
        /// Parses the reply envelope. A missing "data" property throws and is reported by the outer
        /// catch. Empty data or "[]" returns before err_code is checked, and a non-zero err_code
        /// returns without changing the UI. Otherwise the fields are updated and the records are
        /// sorted newest first.
        /// </summary>
        private void update_data(string str_reply, bool istest)
        {
            var weldalio_reply = new Data();
            var weldalio_testreply = new DataTest();
            var limitupDatas = new List<LimitupData>();

			try
			{


				using var json = System.Text.Json.JsonDocument.Parse(str_reply);
				var root = json.RootElement;
				var jdata = root.GetProperty("data");
				if (string.IsNullOrEmpty(jdata.ToString()) || jdata.ToString().Equals("[]"))
					return;

				// err_code is parsed from the element's text; a non-numeric value throws and is
				// reported by the outer catch.
				var err_code = int.Parse(root.GetProperty("err_code").ToString());
				if (err_code != 0)
					return;

				try
				{
					if (!istest)
					{
						weldalio_reply = System.Text.Json.JsonSerializer.Deserialize<Data>(jdata.ToString());
						security_name = weldalio_reply.stock_name;
						if (!string.IsNullOrEmpty(weldalio_reply.limitup_data))
						{
							// Record dates become yyyy/MM/dd before sorting. Sorting the strings
							// in descending order gives newest first because every part is
							// zero-padded to a fixed width.
							limitupDatas = JsonSerializer.Deserialize<List<LimitupData>>(weldalio_reply.limitup_data)
														   .Select(it =>
														   {
															   var dt = GetDateTimeString(it.date);
															   it.date = dt;
															   return it;
														   })
														   .OrderByDescending(it => it.date)
														   .ToList();
						}
						// security_name is set before the dictionary is built, so it stays updated
						// even if a later step throws.
						var dataDitionary = BuildDicionary(weldalio_reply);
						Update_normal_data(dataDitionary);
					}
					else
					{
						weldalio_testreply = System.Text.Json.JsonSerializer.Deserialize<DataTest>(jdata.ToString());
						security_name = weldalio_testreply.stock_name;
						if (!string.IsNullOrEmpty(weldalio_testreply.limitup_data))
						{
							limitupDatas = JsonSerializer.Deserialize<List<LimitupData>>(weldalio_testreply.limitup_data)
														   .Select(it =>
														   {
															   var dt = GetDateTimeString(it.date);
															   it.date = dt;
															   return it;
														   })
														   .OrderByDescending(it => it.date)
														   .ToList();
						}
						var dataDitionary = BuildTestDicionary(weldalio_testreply);
						Update_normal_data(dataDitionary);
					}
				}
				catch (Exception e)
				{
                    Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "update_data", Message = "内层捕获异常" }, e);
				}
				finally // 如果发生异常，finally块会执行
				{
					// Runs even when the inner block threw, so the grid always gets the list built
					// so far: the sorted records, or an empty list if deserialization failed
					// first.
					if (isShowGene)
					{
						thisyear_limitup_Grid.DataSource = limitupDatas;
					}
				}
			}
			catch (Exception e)
			{
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "update_data" }, e);
			}

		}

        /// <summary>
        /// Inserts slashes after the year and the month, so "12345678" becomes "1234/56/78". A
        /// string shorter than 7 characters throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetDateTimeString(string date)
        => date.Insert(4, "/").Insert(7, "/");

        /// <summary>
        /// Shows the values of an empty Data: count fields show 0, next-day and success fields
        /// become empty values, and the date-range fields keep their text. The records grid is
        /// emptied only while isShowGene is true.
        /// </summary>
        private void clear_data()
        {
            var dataDitionary = BuildDicionary(new Data());
            Update_normal_data(dataDitionary);
            if (isShowGene)
            {
                thisyear_limitup_Grid.DataSource = new List<LimitupData>();
            }
        }
        #endregion ICrucialPlugin

        #region Override

        /// <summary>
        /// The catch covers only the synchronous part; do_request is async void, so a failure after
        /// its first await does not reach this handler.
        /// </summary>
        public override void StartDataFeed()
        {
			try
			{
				clear_data();
				// Nothing is requested without a valid security; the panel just stays cleared.
				if (!Security.IsNullOrBad(Security))
				{
					do_request();
				}
			}
			catch (Exception e)
			{
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "StartDataFeed" }, e);
			}
		}

		/// <summary>
		/// Only clears the display; a do_request already in flight can still fill the panel when it
		/// completes.
		/// </summary>
		public override void StopDataFeed()
        {
            clear_data();
        }

		#region ICrucialPlugin

		public override void CastMessage(PluginMessageArgs args)
        {
        }

		/// <summary>
		/// Only security broadcasts are handled; they go through the Security setter, so its
		/// visibility and tab checks apply.
		/// </summary>
		public override void ReceviceMessage(PluginMessageArgs args)
		{
			var security = args as PluginSecurityArgs;
			if (security != null)
			{
				Security = security.CastSecurity;
			}
		}

        #endregion ICrucialPlugin

        #endregion

        #endregion

        #region MCP 接口实现

        /// <summary>
        /// 获取组件数据(Claw专用)
        /// </summary>
        public async Task<JArray> GetDataToMcpServiceAsync(string moduleName = "kline", bool includeDataConfig = false, bool includeCurrentData = false)
        {
            var result = new JArray();
            try
            {

                // 从界面读取动态数据
                foreach (var child in mainPanel.Children)
                {
                    // Only DockPanel children are searched here; the next-day grid is read
                    // separately below under its own type label.
                    if (!(child is DockPanel dp)) continue;
                    foreach (var tb in dp.FindLogicChildren<TextBlock>())
                    {
                        if (!(tb.Tag is GeneField gf)) continue;
                        // Fields that were never filled are left out instead of being sent as
                        // empty strings.
                        if (string.IsNullOrEmpty(tb.Text)) continue;

                        result.Add(new JObject
                        {
                            ["type"] = "field",
                            ["fieldName"] = gf.FieldID.ToString(),
                            ["displayName"] = gf.ShowTextKey ?? gf.ToString(),
                            ["value"] = tb.Text.Trim()
                        });
                    }
                }

                // 次日预期数据
                if (nextday_behavior_grid != null)
                {
                    foreach (var tb in nextday_behavior_grid.FindLogicChildren<TextBlock>())
                    {
                        if (!(tb.Tag is GeneField gf)) continue;
                        if (string.IsNullOrEmpty(tb.Text)) continue;

                        result.Add(new JObject
                        {
                            ["type"] = "nextday_behavior",
                            ["fieldName"] = gf.FieldID.ToString(),
                            ["displayName"] = gf.ShowTextKey ?? gf.ToString(),
                            ["value"] = tb.Text.Trim()
                        });
                    }
                }

                // 涨停记录
                var records = (thisyear_limitup_Grid?.DataSource as List<LimitupData>);
                if (records != null)
                {
                    foreach (var r in records)
                    {
                        result.Add(new JObject
                        {
                            ["type"] = "limitup_record",
                            ["date"] = r.date,
                            ["closeStatus"] = r.desc,
                            ["reason"] = r.reason ?? ""
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerAi.Error("GetDataToMcpServiceAsync Exception " + ex.Message);
                Weldalio.Sdk.Apm.StatisticApmCenter.Instance.GenerateWidgetApmInfo(new Weldalio.Sdk.Apm.WidgetStatisticInfo { WidgetName = "LimitupGeneMTPlugin", Business = "GetDataToMcpServiceAsync" }, ex);
            }

            return result;
        }

        #endregion

        #region IClawContext 实现

        /// <summary>
        /// Not assigned in this class; ExecuteGetStatus reports whatever the host has set.
        /// </summary>
        public string ComponentName { get; set; }

        /// <summary>
        /// A new GUID is created on first read and then returned for the lifetime of this instance.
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

        private string _componentId;

        public bool IsCanVisble => this.IsVisible;

        /// <summary>
        /// The name returned is a fixed string, not the ComponentName property.
        /// </summary>
        public async Task<Dictionary<string, object>> GetPluginContext()
        {
            return new Dictionary<string, object>
            {
                ["ComponentId"] = ComponentId,
                ["ComponentName"] = "个股股性"
            };
        }

        /// <summary>
        /// These names must match the cases in GetActionSchema and ExecuteMcpAction; an action
        /// missing from either gets a null schema or an "unknown action" error.
        /// </summary>
        public List<string> GetSupportedActions()
        {
            return new List<string> { "get_component_data", "get_status", "goto_quote_page" };
        }

        /// <summary>
        /// Describes each action's parameters for the caller; only goto_quote_page has a parameter,
        /// and it is required.
        /// </summary>
        public ActionSchema GetActionSchema(string action)
        {
            ActionSchema schema;
            switch (action)
            {
                case "get_component_data":
                    schema = new ActionSchema
                    {
                        Action = "get_component_data",
                        Description = "获取个股股性数据，包括涨停次数、成功率、次日行为和历史涨停记录",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };
                    break;
                case "get_status":
                    schema = new ActionSchema
                    {
                        Action = "get_status",
                        Description = "获取个股股性组件的运行时状态",
                        Parameters = new Dictionary<string, ParameterSchema>(),
                        Required = new List<string>()
                    };
                    break;
                case "goto_quote_page":
                    schema = new ActionSchema
                    {
                        Action = "goto_quote_page",
                        Description = "跳转到行情页面K线图，定位到指定日期当日的日K线并显示十字光标。副作用：会离开当前页面。",
                        Parameters = new Dictionary<string, ParameterSchema>
                        {
                            ["location_time"] = new ParameterSchema
                            {
                                Type = "string",
                                Description = "跳转时间点，格式为 yyyy/MM/dd，如：2026/06/15",
                                Default = null
                            }
                        },
                        Required = new List<string> { "location_time" }
                    };
                    break;
                default:
                    schema = null;
                    break;
            }
            return schema;
        }

        /// <summary>
        /// Dispatches by action name; an unknown name returns success false with the name in the
        /// error text rather than throwing.
        /// </summary>
        public JObject ExecuteMcpAction(string action, JObject parameters)
        {
            JObject result;
            switch (action)
            {
                case "get_component_data":
                    result = ExecuteGetComponentData();
                    break;
                case "get_status":
                    result = ExecuteGetStatus();
                    break;
                case "goto_quote_page":
                    result = ExecuteGotoQuotePage(parameters);
                    break;
                default:
                    result = new JObject { ["success"] = false, ["error"] = "未知操作: " + action };
                    break;
            }
            return result;
        }

        /// <summary>
        /// Collects the displayed texts by FieldID, with a later TextBlock overwriting an earlier
        /// one that has the same ID. These texts are then mapped into a structured object with
        /// summary, next-day and record sections, plus a _meta block of units and descriptions. Any
        /// exception becomes success false with the message.
        /// </summary>
        private JObject ExecuteGetComponentData()
        {
            try
            {
                var fieldValues = new System.Collections.Generic.Dictionary<uint, string>();

                foreach (var child in mainPanel.Children)
                {
                    if (child is not DockPanel dockPanel) continue;
                    foreach (var tb in dockPanel.FindLogicChildren<TextBlock>())
                    {
                        if (tb.Tag is not GeneField gf || string.IsNullOrEmpty(tb.Text)) continue;
                        fieldValues[gf.FieldID] = tb.Text.Trim();
                    }
                }

                if (nextday_behavior_grid != null)
                {
                    foreach (var tb in nextday_behavior_grid.FindLogicChildren<TextBlock>())
                    {
                        if (tb.Tag is not GeneField gf || string.IsNullOrEmpty(tb.Text)) continue;
                        fieldValues[gf.FieldID] = tb.Text.Trim();
                    }
                }

                // Returns defaultVal when a field has no displayed text, so empty fields give ""
                // (or null after ParseInt) instead of failing.
                string GetFieldValue(uint key, string defaultVal)
                {
                    return fieldValues.TryGetValue(key, out var val) ? val : defaultVal;
                }

                var data = new JObject
                {
                    ["title"] = "个股股性 - 涨停基因",
                    ["stockName"] = GetFieldValue(2u, security_name ?? ""),
                    ["period"] = new JObject
                    {
                        ["label"] = "近一年",
                        ["start"] = FormatDateForPeriod(GetFieldValue(14u, "")),
                        ["end"] = FormatDateForPeriod(GetFieldValue(13u, ""))
                    },
                    ["updatedAt"] = GetFieldValue(13u, ""),
                    ["summary"] = new JObject
                    {
                        ["limitupSuccessTimes"] = ParseInt(GetFieldValue(3u, "")),
                        ["limitupSuccessTimesExOneLine"] = ParseInt(GetFieldValue(4u, "")),
                        ["limitupHitTimes"] = ParseInt(GetFieldValue(5u, "")),
                        ["sealSuccessRateExOneLine"] = GetFieldValue(15u, "")
                    },
                    ["nextDayBehavior"] = new JObject
                    {
                        ["highOpenProbability"] = GetFieldValue(7u, ""),
                        ["avgHighOpen"] = GetFieldValue(8u, ""),
                        ["riseProbability"] = GetFieldValue(9u, ""),
                        ["avgRise"] = GetFieldValue(10u, "")
                    }
                };

                var limitupRecords = new JArray();
                var records = thisyear_limitup_Grid?.DataSource as List<LimitupData>;
                if (records != null)
                {
                    foreach (var r in records)
                    {
                        limitupRecords.Add(new JObject
                        {
                            ["date"] = r.date,
                            ["closeStatus"] = r.desc,
                            ["isLimitup"] = r.desc == "涨停板",
                            ["reason"] = r.reason ?? ""
                        });
                    }
                }
                data["limitupRecords"] = limitupRecords;

                data["_meta"] = new JObject
                {
                    ["limitupSuccessTimes"] = new JObject { ["desc"] = "涨停成功次数" },
                    ["limitupSuccessTimesExOneLine"] = new JObject { ["desc"] = "涨停成功次数(非一字)" },
                    ["limitupHitTimes"] = new JObject { ["desc"] = "涨停被砸次数" },
                    ["sealSuccessRateExOneLine"] = new JObject { ["unit"] = "%", ["desc"] = "封板成功率(非一字)" },
                    ["highOpenProbability"] = new JObject { ["unit"] = "%", ["desc"] = "涨停成功后次日(开盘)高开概率" },
                    ["avgHighOpen"] = new JObject { ["unit"] = "%", ["desc"] = "涨停成功后次日平均高开幅度" },
                    ["riseProbability"] = new JObject { ["unit"] = "%", ["desc"] = "涨停成功后次日(收盘)上涨概率" },
                    ["avgRise"] = new JObject { ["unit"] = "%", ["desc"] = "涨停成功后次日平均涨幅" }
                };

                return new JObject
                {
                    ["success"] = true,
                    ["data"] = data,
                    ["security"] = Security != null ? new JObject
                    {
                        ["market"] = Security.Market?.ToString() ?? "",
                        ["code"] = Security.Code?.ToString() ?? ""
                    } : null
                };
            }
            catch (Exception ex)
            {
                return new JObject { ["success"] = false, ["error"] = "获取组件数据失败: " + ex.Message };
            }
        }

        /// <summary>
        /// Only an 8-character string is reformatted; null, empty or any other length is returned
        /// unchanged.
        /// </summary>
        private static string FormatDateForPeriod(string dateStr)
        {
            if (string.IsNullOrEmpty(dateStr) || dateStr.Length != 8)
                return dateStr;
            return dateStr.Substring(0, 4) + "-" + dateStr.Substring(4, 2) + "-" + dateStr.Substring(6, 2);
        }

        /// <summary>
        /// Returns null instead of throwing for empty or non-numeric text.
        /// </summary>
        private static int? ParseInt(string value)
        {
            return int.TryParse(value, out int result) ? result : (int?)null;
        }

        /// <summary>
        /// Reports state from fields and the security without contacting the service. security is
        /// null when no valid security is bound.
        /// </summary>
        private JObject ExecuteGetStatus()
        {
            var result = new JObject
            {
                ["success"] = true,
                ["security"] = Security != null && !Security.IsNullOrBad(Security)
                    ? new JObject
                    {
                        ["market"] = Security.Market?.ToString() ?? "",
                        ["code"] = Security.Code?.ToString() ?? "",
                        ["name"] = security_name ?? ""
                    }
                    : null,
                ["isVisible"] = IsVisible,
                ["isShowGene"] = _isShowGene,
                ["componentName"] = ComponentName,
                ["componentId"] = ComponentId
            };
            return result;
        }

        /// <summary>
        /// Checks in order: a valid bound security, a non-empty location_time, then a parseable
        /// date. Each failure returns success false without navigating. On success it performs the
        /// same two-step navigation as clicking a record row.
        /// </summary>
        private JObject ExecuteGotoQuotePage(JObject parameters)
        {
            try
            {
                if (Security == null || Security.IsNullOrBad(Security))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "当前无有效股票绑定，无法跳转到行情页面"
                    };
                }

                var locationTimeToken = parameters?["location_time"];
                var locationTimeStr = locationTimeToken?.ToString();
                if (string.IsNullOrEmpty(locationTimeStr))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "缺少必填参数: location_time"
                    };
                }

                // DateTime.TryParse uses the current culture, so formats other than yyyy/MM/dd may
                // also be accepted.
                if (!DateTime.TryParse(locationTimeStr, out var locationTime))
                {
                    return new JObject
                    {
                        ["success"] = false,
                        ["error"] = "参数 location_time 格式非法，应为 yyyy/MM/dd 格式，当前值: " + locationTimeStr
                    };
                }

                KeyboardElfResultCastArgs ea;
                KeyboardElfResultCastArgs ea1;

                ea = new KeyboardElfResultCastArgs()
                {
                    new_security = Security,
                    from_type = where_from_type.other
                };
                // Sets the application's current security first, so the quotation page opened next
                // shows this stock at the requested date.
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(ea, Application.Current.MainWindow);

                ea1 = new KeyboardElfResultCastArgs()
                {
                    new_security = new Security("SPECIAL", "CANDLE"),
                    from_type = where_from_type.other,
                    extra_params = new Dictionary<string, object>
                    {
                        { "location_time", locationTime }
                    }
                };
                ModuleHost.Product.MainWidget.GotoPage(PageNames.QuotationPage, ea1);

                // Echoes the caller's original string, not the parsed DateTime.
                return new JObject
                {
                    ["success"] = true,
                    ["message"] = "已跳转到行情页面",
                    ["location_time"] = locationTimeStr
                };
            }
            catch (Exception ex)
            {
                return new JObject
                {
                    ["success"] = false,
                    ["error"] = "跳转行情页面失败: " + ex.Message
                };
            }
        }

        #endregion
    }
}
