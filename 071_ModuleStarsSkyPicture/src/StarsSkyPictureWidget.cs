/*
 * Shows securities as points on a scatter plot whose x and y come from two user-chosen quote
 * fields, with a left panel to pick the range and both axes. Every range or axis change ends by
 * assigning the securities property, which, while the widget is visible, calls do_request to fetch
 * realtime values for _fields. The reply becomes security_data records and padded bounds in
 * full_data. FillData draws them only once both the reply and the two-second timer are done. Axis
 * choices other than plain rise percentage are first resolved to fields by a Wencai expression
 * request, and RemovePreField then trims _fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using System.Runtime.InteropServices;
using Weldalio.Core;
using System.Windows.Threading;
using Weldalio.UI.Controls;


namespace Module.StarsSkyPicture
{
    public partial class StarsSkyPictureWidget : Widget, ISecuritiesSettable,IBlockSettable
    {
      

        #region Grid
        /// <summary>
        /// Set by the two-second timer tick. Together with is_data_replied it gates FillData, so
        /// the plot appears only after the minimum loading time has passed and the data has come
        /// back.
        /// </summary>
        private bool is_timer_end;
        /// <summary>
        /// Set on the UI thread once a reply has been stored in full_data, or once a later empty
        /// reply has been handled. Whichever of the timer tick or the reply comes last is the one
        /// that calls FillData.
        /// </summary>
        private bool is_data_replied;
        /// <summary>
        /// Links the two canvases, sets both timer intervals and their handlers, and reads the
        /// server clock. The controls themselves are laid out later by CreateDefaultLayout.
        /// </summary>
        public StarsSkyPictureWidget(ViewableModule parent_module) : base(parent_module)
        {
            NamecheckBox.set_ui_text("StarsSkyPicture.Name");
            AxischeckBox.set_ui_text("StarsSkyPicture.Axis");
            // The two canvases keep references to each other, so each can reach the other's state
            // without going through the widget.
            inner_canvas.out_canvas = out_canvas;
            out_canvas.inner_canvas = inner_canvas;
            // Minimum loading time: do_request starts this timer, and FillData is held back until
            // it ticks.
            timer.Interval = new TimeSpan(0, 0, 0, 2);
            // Retry delay used when the first request for a newly assigned security set comes back
            // empty.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            dispatcherTimer.Tick += delegate (object sender, EventArgs e)
           {
               // Stopped first so the retry fires only once. is_first_request is already false at
               // this point, so a second empty reply is shown as zero securities instead of
               // retrying again.
               dispatcherTimer.Stop();
               do_request();
           };
            timer.Tick += delegate (object sender, EventArgs e)
            {
                // One-shot: marks the minimum wait as over and draws at once if the reply has
                // already arrived. Otherwise the reply handler draws when it lands.
                timer.Stop();
                is_timer_end = true;
                if (is_data_replied)
                {
                    FillData();
                }
            };
            // Server time replaces the local-clock initializer of dateTime. AddComboxItemsByTime
            // and the quarter-title conversion read the year and month from it.
            dateTime = ServerTimerManager.current.GetServerDateTime();
        }
        /// <summary>
        /// Latest processed reply with its axis bounds. It stays null until a non-empty reply is
        /// handled and is reset to null when a later reply is empty. FillData and the axis checkbox
        /// handlers test it before plotting.
        /// </summary>
        private full_security_data full_data;
        /// <summary>
        /// The outstanding realtime request. do_request cancels it before sending a new one, so
        /// only the newest request stays attached here.
        /// </summary>
        private Requestor data_requestor;
        /// <summary>
        /// Assigning this property is how range changes, axis changes, the refresh button and
        /// StartDataFeed all trigger a reload.
        /// </summary>
        public ICollection<Security> securities
        {
            get
            {
                return _securities;
            }
            set
            {
                // The value is stored even while hidden, so StartDataFeed can resend it later. The
                // request itself only runs while the widget is visible.
                _securities = value;
                if (!IsVisible)
                {
                    return;
                }
                // With no fields or no securities there is nothing to plot. The loading view and
                // both canvases are hidden and the count reads zero instead of a request being
                // sent.
                if (_fields.Count == 0 || _securities.Count == 0)
                {
                    _enemies.Visibility = Visibility.Hidden;
                    out_canvas.Visibility = Visibility.Hidden;
                    inner_canvas.Visibility = Visibility.Hidden;
                    NameTextBlock.Text = "个股数：0只";
                    return;
                }
                // Marks this as a fresh security set, so one empty reply triggers a single retry
                // through dispatcherTimer.
                is_first_request = true;
                do_request();
            }
        }
        /// <summary>
        /// The getter returns the default Block. The setter only copies the block name onto the 个股
        /// range button, and that text is what QuotationRadioButton's Checked handler later sends
        /// as a block_name request.
        /// </summary>
        Weldalio.Sdk.Block IBlockSettable.block
        {
            get
            {
                return default(Weldalio.Sdk.Block);
            }
            set
            {
                QuotationComboxBtn.Content = value.name;
            }
        }
        /// <summary>
        /// Always reports false; assignments are ignored.
        /// </summary>
        bool IBlockSettable.is_sort_default_header
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        /// <summary>
        /// Plot area that receives the forwarded mouse input and draws full_data through startplot.
        /// </summary>
        private InnerCanvas inner_canvas = new InnerCanvas();
        /// <summary>
        /// Overlay whose ellipses and name text blocks are built by makeSecurityButton and toggled
        /// by the name checkbox.
        /// </summary>
        private OutCanvas out_canvas = new OutCanvas();
        /// <summary>
        /// Top strip holding the refresh button and the label that reopens the collapsed left
        /// panel.
        /// </summary>
        private RefeshCanvas refresh_canvas = new RefeshCanvas();
        private Grid main_grid = new Grid();
        private Grid left_gird = new Grid();
        private Grid right_grid = new Grid();

        private ComboBox fanwei_comboBox = new ComboBox();
        /// <summary>
        /// Each axis has three combos: the field list, a period list for rise and turnover, and a
        /// quarter list for report items. Only one of the last two is shown at a time, which is why
        /// the session combos start hidden.
        /// </summary>
        private ComboBox X_comboBox = new ComboBox() { BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 2, 0, 0) };
        private ComboBox XTime_comboBox = new ComboBox() { BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 2, 0, 0) };
        private ComboBox XSession_comboBox = new ComboBox() { Visibility = Visibility.Hidden, BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 2, 0, 0) };

        private ComboBox Y_comboBox = new ComboBox() { BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 2, 0, 0) };
        private ComboBox YTime_comboBox = new ComboBox() { BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 2, 0, 0) };
        private ComboBox YSession_comboBox = new ComboBox() { Visibility = Visibility.Hidden, BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 2, 0, 0) };

        private CheckBox NamecheckBox = new CheckBox() { Margin = new System.Windows.Thickness(10, 20, 0, 8), IsChecked = true };
        private CheckBox AxischeckBox = new CheckBox() { Margin = new System.Windows.Thickness(10, 8, 0, 8), IsChecked = true };

        /// <summary>
        /// Period labels. When the axis field is the rise percentage, index i in this list selects
        /// Field_List[i].
        /// </summary>
        private List<string> Time_List = new List<string> { "StarsSkyPicture.Time.1", "StarsSkyPicture.Time.2", "StarsSkyPicture.Time.3", "StarsSkyPicture.Time.4" };
        /// <summary>
        /// Axis choices by index. 0 is rise percentage and 1 is turnover. 2 to 6 are sent as Wencai
        /// expressions unchanged, and 7 and 8 are combined with a report quarter. Both selection
        /// handlers branch on these index ranges.
        /// </summary>
        private List<string> fields_StringList = new List<string> { "Common.Field.RisePercentage", "Common.Field.1", "Common.Field.2", "Common.Field.3", "Common.Field.4", "Common.Field.5", "Common.Field.6", "Common.Field.7", "Common.Field.8" };
        /// <summary>
        /// Rise-percentage fields in the same order as Time_List. Both lists must keep four entries
        /// in matching order.
        /// </summary>
        private List<Field> Field_List = new List<Field> { QuoteField.rise_percentage, QuoteField.ZHANGDIFU_5D, QuoteField.ZHANGDIFU_10D, QuoteField.ZHANGDIFU_20D };

        /// <summary>
        /// Loading indicator shown while a request is in flight. It is added last to the right
        /// grid, so it draws above the canvases.
        /// </summary>
        private RadarListBox1 _enemies = new RadarListBox1();
        private DispatcherTimer timer = new DispatcherTimer();
        private Label LeftCollpasLabel = new Label() { Height = 19, Width = 19 };
        /// <summary>
        /// Width restored when the collapsed left panel is reopened; it matches leftColumn's
        /// initial width.
        /// </summary>
        private double LeftColumnWidth = 190;


        private Border left_boder = new Border() { Margin = new Thickness(1), BorderThickness = new Thickness(1) };
        /// <summary>
        /// Setting this column's width to zero collapses the whole left panel.
        /// </summary>
        private ColumnDefinition leftColumn = new ColumnDefinition() { Width = new GridLength(190, GridUnitType.Pixel) };
        /// <summary>
        /// The three tags select the range source: 我的 (self-selected stocks and user blocks), 板块
        /// (block index lists) and 个股 (a single named block). Each tag shows its own ComboxButton
        /// in the same grid cell.
        /// </summary>
        private StarsSkyTabTag MyRadioButton = new StarsSkyTabTag() { Margin = new System.Windows.Thickness(1, 0, 1, 0), Height = 23, Content = new System.Windows.Controls.Label() { Content = "我的", Width = 40, Padding = new System.Windows.Thickness(6, 0, 2, 0) }, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch };
        private StarsSkyTabTag BlockRadioButton = new StarsSkyTabTag() { Margin = new System.Windows.Thickness(1, 0, 1, 0), Height = 23, Content = new System.Windows.Controls.Label() { Content = "板块", Width = 40, Padding = new System.Windows.Thickness(6, 0, 2, 0) }, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch };
        private StarsSkyTabTag QuotationRadioButton = new StarsSkyTabTag() { Margin = new System.Windows.Thickness(1, 0, 1, 0), Height = 23, Content = new System.Windows.Controls.Label() { Content = "个股", Width = 40, Padding = new System.Windows.Thickness(6, 0, 2, 0) }, HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center, VerticalContentAlignment = System.Windows.VerticalAlignment.Stretch };

        private DockPanel RadioPanel = new DockPanel() { LastChildFill = false };
        /// <summary>
        /// Only MyComboxBtn starts visible, because MyRadioButton is checked at the end of
        /// InitSecondRowDefinition. The tags' Checked handlers toggle the three buttons.
        /// </summary>
        public ComboxButton MyComboxBtn = new ComboxButton() { Height = 25, Margin = new System.Windows.Thickness(1, 0, 4, 0), VerticalContentAlignment = System.Windows.VerticalAlignment.Center, BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 0, 0, 0), Visibility = Visibility.Visible };
        public ComboxButton BlockComboxBtn = new ComboxButton() { Height = 25, Margin = new System.Windows.Thickness(1, 0, 4, 0), VerticalContentAlignment = System.Windows.VerticalAlignment.Center, BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 0, 0, 0), Visibility = Visibility.Hidden };
        public ComboxButton QuotationComboxBtn = new ComboxButton() { Height = 25, Margin = new System.Windows.Thickness(1, 0, 4, 0), VerticalContentAlignment = System.Windows.VerticalAlignment.Center, BorderThickness = new System.Windows.Thickness(1), Padding = new System.Windows.Thickness(5, 0, 0, 0), Visibility = Visibility.Hidden };

        /// <summary>
        /// Drop-down menus opened beneath the matching ComboxButton when it is clicked.
        /// </summary>
        ContextMenu MyMenu = new ContextMenu();
        ContextMenu BlockMenu = new ContextMenu();
        ContextMenu QuotationMenu = new ContextMenu();

        /// <summary>
        /// Builds the whole visual tree for the layout; every Init method runs from here.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            WidgetLayout layout = new WidgetLayout();
            InitMainGrid();
            layout.Content = main_grid;
            return layout;
        }
        /// <summary>
        /// The left column has a fixed width (leftColumn) and the right column takes the rest. The
        /// left grid has a 30px header, a 120px range area, a 160px axis area and a star-sized row
        /// for the display options.
        /// </summary>
        private void InitMainGrid()
        {
            main_grid.ColumnDefinitions.Add(leftColumn);
            main_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50, GridUnitType.Star) });

            left_gird.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30, GridUnitType.Pixel) });
            left_gird.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(120, GridUnitType.Pixel) });
            left_gird.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(160, GridUnitType.Pixel) });
            left_gird.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50, GridUnitType.Star) });

            left_boder.SetBorderBrushKey("Brush.Control");
            left_boder.Child = left_gird;
            Grid.SetColumn(left_boder, 0);
            main_grid.Children.Add(left_boder);

            InitLeftGrid();

            // Later children draw on top in a Grid. This order puts the refresh strip above the
            // canvases and the loading indicator above everything.
            right_grid.Children.Add(inner_canvas);
            right_grid.Children.Add(out_canvas);
            right_grid.Children.Add(refresh_canvas);
            right_grid.Children.Add(_enemies);

            Border right_boder = new Border() { Margin = new Thickness(0, 1, 1, 1), BorderThickness = new Thickness(1) };
            right_boder.SetBorderBrushKey("Brush.Control");
            Grid.SetColumn(right_boder, 1);

            right_grid.Margin = new Thickness(2);
            right_boder.Child = right_grid;
            main_grid.Children.Add(right_boder);

            // Mouse handlers attach to right_grid rather than to the canvases; see
            // InitRightGridEvent.
            InitRightGridEvent();
            // Reopening the left panel restores its width and hides this label again;
            // LeftCollpasLabel does the reverse.
            refresh_canvas.RightCollasplabel.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
          {
              leftColumn.Width = new GridLength(LeftColumnWidth, GridUnitType.Pixel);
              refresh_canvas.RightCollasplabel.Visibility = Visibility.Hidden;
              inner_canvas.MouseLeftButtonUpEvent(null, null);
          };
            // Reassigning the same collection runs the setter again, which re-requests the data
            // with the current fields.
            refresh_canvas.RefreshButton.Click += delegate (object sender, RoutedEventArgs e)
            {
                securities = _securities;
            };

        }

        /// <summary>
        /// Fills the four rows of the left grid in order: header, range selection, axis selection,
        /// display options.
        /// </summary>
        private void InitLeftGrid()
        {
            InitFirstRowDefinition();
            InitSecondRowDefinition();//个股数量
            InitThirdRowDefinition();//x-y坐标栏
            InitForthRowDefinition();//选项显示

        }
        /// <summary>
        /// Header row with the title and the collapse label. Clicking the label sets the left
        /// column width to zero and shows the reopen label on the refresh strip.
        /// </summary>
        private void InitFirstRowDefinition()
        {
         
            Border left_first_border = new Border() { BorderThickness = new System.Windows.Thickness(0, 0, 0, 1) };
            left_first_border.SetBorderBrushKey("Brush.Control");

            DockPanel Dock_01 = new DockPanel() { LastChildFill = false };
            TextBlock param_tb = new TextBlock() { Text = "参数栏", VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(10, 0, 0, 0) };
            param_tb.set_ui_text("StarsSkyPicture.Param");
            param_tb.SetForegroundKey("Brush.Text");
            LeftCollpasLabel.Content = new WeldalioIcon("DrawingGroup.LeftPanel");
            DockPanel.SetDock(param_tb, Dock.Left);
            DockPanel.SetDock(LeftCollpasLabel, Dock.Right);
            Dock_01.Children.Add(param_tb);
            Dock_01.Children.Add(LeftCollpasLabel);

            left_first_border.Child = Dock_01;
            Grid.SetRow(left_first_border, 0);
            left_gird.Children.Add(left_first_border);

            LeftCollpasLabel.set_text_tooltip("StarsSkyPicture.Ctrl");
            LeftCollpasLabel.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                leftColumn.Width = new GridLength(0, GridUnitType.Pixel);
                refresh_canvas.RightCollasplabel.Visibility = Visibility.Visible;
            };
        }
        /// <summary>
        /// Range row: the security count on top, then the three tags and the three overlapping
        /// ComboxButtons. Checking a tag swaps which button is visible and loads that source's
        /// securities.
        /// </summary>
        private void InitSecondRowDefinition()
        {
            Grid stary_Grid = new Grid();
            stary_Grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(42, GridUnitType.Pixel) });
            stary_Grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100, GridUnitType.Star) });

            NameTextBlock.SetForegroundKey("Brush.Text");
            Grid block_grid = new Grid();
            block_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(55, GridUnitType.Pixel) });
            block_grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100, GridUnitType.Star) });

            TextBlock fenwei_tb = new TextBlock() { Text = "范围：", Margin = new System.Windows.Thickness(10, 3, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Top };
            fenwei_tb.SetForegroundKey("Brush.Text");

            Grid RadioGrid = new Grid();
            RadioGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(33, GridUnitType.Pixel) });
            RadioGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(33, GridUnitType.Pixel) });
            // These handlers only recolour the tag label; the range-loading handlers are added
            // further down.
            MyRadioButton.Checked += new RoutedEventHandler(RadiobuttonChecked);
            MyRadioButton.Unchecked += new RoutedEventHandler(RadiobuttonUnChecked);
            BlockRadioButton.Checked += new RoutedEventHandler(RadiobuttonChecked);
            BlockRadioButton.Unchecked += new RoutedEventHandler(RadiobuttonUnChecked);
            QuotationRadioButton.Checked += new RoutedEventHandler(RadiobuttonChecked);
            QuotationRadioButton.Unchecked += new RoutedEventHandler(RadiobuttonUnChecked);
            RadioPanel.Children.Add(MyRadioButton);
            RadioPanel.Children.Add(BlockRadioButton);
            RadioPanel.Children.Add(QuotationRadioButton);

            Grid Combox_grid = new Grid() { Height = 34, Margin = new System.Windows.Thickness(0, 0, 0, 0) };
            Combox_grid.Children.Add(MyComboxBtn);
            Combox_grid.Children.Add(BlockComboxBtn);
            Combox_grid.Children.Add(QuotationComboxBtn);
            MyComboxBtn.Background = Brushes.Transparent;
            BlockComboxBtn.Background = Brushes.Transparent;
            QuotationComboxBtn.Background = Brushes.Transparent;
            Grid.SetRow(RadioPanel, 0);
            Grid.SetRow(Combox_grid, 1);
            RadioGrid.Children.Add(RadioPanel);
            RadioGrid.Children.Add(Combox_grid);

            // Must run before MyRadioButton is checked below. Its Checked handler reads
            // MyComboxBtn.Content, which InitMyComboxBtn sets to 自选股.
            InitMyComboxBtn();
            InitBlockComboxBtn();
            InitQuotationComboxBtn();
       
            Grid.SetColumn(fenwei_tb, 0);
            Grid.SetColumn(RadioGrid, 1);
            block_grid.Children.Add(fenwei_tb);
            block_grid.Children.Add(RadioGrid);


            Grid.SetRow(NameTextBlock, 0);
            Grid.SetRow(block_grid, 1);
            stary_Grid.Children.Add(NameTextBlock);
            stary_Grid.Children.Add(block_grid);

            Border border = new Border() { BorderThickness = new System.Windows.Thickness(0, 0, 0, 1) };
            border.SetBorderBrushKey("Brush.Control");
            border.Child = stary_Grid;
            Grid.SetRow(border, 1);
            left_gird.Children.Add(border);

            //绑定事件
           
            MyRadioButton.Checked += delegate (object sender, RoutedEventArgs e)
            {
                // Range 我的 records tab index 0 on out_canvas. When the button says 自选股 it loads
                // the self-selected stocks. Otherwise it loads the securities of
                // MyRadioCurrentBlock minus bad codes, and while that block is still Blocks.bad
                // nothing is loaded.
                MyComboxBtn.Visibility = Visibility.Visible;
                BlockComboxBtn.Visibility = Visibility.Hidden;
                QuotationComboxBtn.Visibility = Visibility.Hidden;
                out_canvas.RadioButtonSelectindex = 0;
                if (MyComboxBtn.Content.ToString() == "自选股")
                {
                    ICollection<Security> Selfsecurities = DataService.Current.Provider.selfstock.query();
                    this.securities = Selfsecurities;
                }
                else if (!MyRadioCurrentBlock.IsBad)
                {
                    List<Security> blocks = BlockStockManager.current.GetBlockSecurities(MyRadioCurrentBlock.id);
                    blocks = blocks.Where(code => { return !code.IsBad; }).ToList();
                    this.securities = blocks;
                }
               

            };
            BlockRadioButton.Checked += delegate (object sender, RoutedEventArgs e)
            {
                // Range 板块 finds the checked block-menu entry and requests the block at the same
                // index in block_list. The menu order and the block_list order must therefore
                // match.
                MyComboxBtn.Visibility = Visibility.Hidden;
                BlockComboxBtn.Visibility = Visibility.Visible;
                QuotationComboxBtn.Visibility = Visibility.Hidden;
                out_canvas.RadioButtonSelectindex = 1;
                foreach (MenuItem mItem in BlockMenu.Items)
                {
                    if (mItem.IsChecked)
                    {
                        requestSecuritiesArgs args = new requestSecuritiesArgs(block_list[BlockMenu.Items.IndexOf(mItem)], RequestType.block_id);
                        Instance.GetSecurity(args).RequestNewMarketIni(new ReqRequestEventHandler((RequestSecuritiy _, ReplyData data) =>
                        {
                            // Bad securities are filtered out before assigning, and the assignment
                            // then starts the realtime request.
                            List<Security> list = ((data as MarketSecurities).securities).Where(x => { return !x.IsBad; }).ToList();
                            this.securities = list;
                        }));
                    }
                }


            };
            QuotationRadioButton.Checked += delegate (object sender, RoutedEventArgs e)
            {
                // Range 个股 sends the button's text as a block name. The default 半导体及元件 is
                // requested until another block is chosen.
                MyComboxBtn.Visibility = Visibility.Hidden;
                BlockComboxBtn.Visibility = Visibility.Hidden;
                QuotationComboxBtn.Visibility = Visibility.Visible;
                out_canvas.RadioButtonSelectindex = 2;
                requestSecuritiesArgs args = new requestSecuritiesArgs(QuotationComboxBtn.Content.ToString(), RequestType.block_name);
                Instance.GetSecurity(args).RequestNewMarketIni(new ReqRequestEventHandler((RequestSecuritiy _, ReplyData _data) =>
                {
                    List<Security> list = ((_data as MarketSecurities).securities).Where(x => { return !x.IsBad; }).ToList();
                    this.securities = list;
                }));
            };
            // Checking the default tag fires the handler above at build time. If the widget is not
            // yet visible, the setter only stores the list and StartDataFeed sends it later.
            MyRadioButton.IsChecked = true;

        }
        /// <summary>
        /// Preview events tunnel down from right_grid before any child sees them. This way
        /// inner_canvas gets every press, move, release and wheel even where out_canvas or the
        /// refresh strip lies on top.
        /// </summary>
        private void InitRightGridEvent()
        {
            right_grid.PreviewMouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                inner_canvas.MouseLeftButtonDownEvent(sender, e);
            };
            right_grid.PreviewMouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                inner_canvas.MouseLeftButtonUpEvent(sender, e);
            };
            right_grid.PreviewMouseMove += delegate (object sender, MouseEventArgs e)
            {
                inner_canvas.MouseMoveEvent(sender, e);
            };
            right_grid.PreviewMouseWheel += delegate (object sender, MouseWheelEventArgs e)
            {
                inner_canvas.MouseWheelEvent(sender, e);
            };
        }

        /// <summary>
        /// Axis row: field combo plus period or quarter combo for X, then the same for Y. The
        /// defaults are index 0 with period 1 for X and index 0 with period 2 for Y. These give
        /// Field_List[1] and Field_List[2], which match the initial X_Field and Y_Field.
        /// </summary>
        private void InitThirdRowDefinition()
        {
            StackPanel stack = new StackPanel();
            Border border = new Border() { BorderThickness = new Thickness(0, 0, 0, 1) };
            border.SetBorderBrushKey("Brush.Control");
            border.Child = stack;
            Grid.SetRow(border, 2);
            left_gird.Children.Add(border);

            DockPanel X_panel = MakeComboxPanel(fields_StringList, X_comboBox, "横坐标 :", 0);
            DockPanel X_Time_panel = MakeTimeComboxPanel(Time_List, XTime_comboBox, XSession_comboBox, "时   段 :", 1);

            DockPanel Y_panel = MakeComboxPanel(fields_StringList, Y_comboBox, "纵坐标 :", 0);
            DockPanel Y_Time_panel = MakeTimeComboxPanel(Time_List, YTime_comboBox, YSession_comboBox, "时   段 :", 2);

            X_panel.Margin = new Thickness(0, 15, 0, 0);
            Y_Time_panel.Margin = new Thickness(0, 0, 0, 15);

            stack.Children.Add(X_panel);
            stack.Children.Add(X_Time_panel);
            stack.Children.Add(Y_panel);
            stack.Children.Add(Y_Time_panel);

            // Handlers are attached only after MakeComboxPanel and MakeTimeComboxPanel have set
            // the defaults, so building the panel sends no requests.
            X_comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                ComboxBoxSelectionChanged(X_comboBox, XTime_comboBox, XSession_comboBox);
            };
            Y_comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                ComboxBoxSelectionChanged(Y_comboBox, YTime_comboBox, YSession_comboBox);
            };

            // A period or quarter change is resolved against the current field selection of the
            // same axis.
            XTime_comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                TimeComboxBoxSelectionChanged(X_comboBox, XTime_comboBox);
            };
            YTime_comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                TimeComboxBoxSelectionChanged(Y_comboBox, YTime_comboBox);
            };
            XSession_comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                TimeComboxBoxSelectionChanged(X_comboBox, XSession_comboBox);
            };
            YSession_comboBox.SelectionChanged += delegate (object sender, SelectionChangedEventArgs e)
            {
                TimeComboxBoxSelectionChanged(Y_comboBox, YSession_comboBox);
            };
        }

        /// <summary>
        /// Display-option row: the name and axis checkboxes. Both are also handed to out_canvas and
        /// inner_canvas.
        /// </summary>
        private void InitForthRowDefinition()
        {
            StackPanel stack = new StackPanel();
            Grid.SetRow(stack, 3);
            left_gird.Children.Add(stack);
            stack.Children.Add(NamecheckBox);
            stack.Children.Add(AxischeckBox);

            out_canvas.namecheckbox = NamecheckBox;
            out_canvas.QuotationRadiobutton = QuotationRadioButton;
            out_canvas.starsSkyWidget = this;
            inner_canvas.sup_visual.axischeckBox = AxischeckBox;
            // Re-shows name labels only for securities whose ellipse is visible. Labels and
            // ellipses are paired by position, so the two lists on out_canvas must line up.
            NamecheckBox.Checked += delegate (object sender, RoutedEventArgs e)
            {
                int i = 0;
                foreach (TextBlock item in out_canvas.list_textblock)
                {
                    if (out_canvas.list_Ellipse[i].IsVisible)
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    i++;
                }
            };
            // Unchecking hides every label, whatever the state of its ellipse.
            NamecheckBox.Unchecked += delegate (object sender, RoutedEventArgs e)
            {
                foreach (TextBlock item in out_canvas.list_textblock)
                {
                    item.Visibility = Visibility.Hidden;
                }
            };

            // Both checking and unchecking replot the last data, if there is any. The axis drawing
            // holds this checkbox through sup_visual.axischeckBox.
            AxischeckBox.Checked += delegate (object sender, RoutedEventArgs e)
            {
                if (full_data != null)
                {
                    inner_canvas.startplot(full_data);
                }

            };
            AxischeckBox.Unchecked += delegate (object sender, RoutedEventArgs e)
            {
                if (full_data != null)
                {
                    inner_canvas.startplot(full_data);
                }

            };
        }
        #endregion
        #region RadioButton 触发特效
        /// <summary>
        /// Highlights the label inside a tag when the tag becomes checked. Tags whose content is
        /// not a Label are left alone.
        /// </summary>
        void RadiobuttonChecked(object sender, RoutedEventArgs e)
        {
            RadioButton checkRadioBtn = sender as RadioButton;
            if (checkRadioBtn.Content is Label)
            {
                ((Label)checkRadioBtn.Content).SetForegroundKey("Brush.TextHighlight");
            }

        }

        /// <summary>
        /// Restores the normal text brush on the label of a tag that was unchecked.
        /// </summary>
        void RadiobuttonUnChecked(object sender, RoutedEventArgs e)
        {
            WeldalioTag unCheckRadioBtn = sender as WeldalioTag;
            if (unCheckRadioBtn.Content is Label)
            {
                ((Label)unCheckRadioBtn.Content).SetForegroundKey("Brush.Text");
            }
        }
        #endregion

        #region 修改Request参数
        /// <summary>
        /// Adds the newly resolved field, then walks _fields backwards so removals don't skip
        /// items. It drops every field that is not the current X_Field, the current Y_Field or one
        /// of necessary_fields, so callers must set X_Field or Y_Field first. Example: with X at
        /// ZHANGDIFU_5D and Y at ZHANGDIFU_10D, switching X to ZHANGDIFU_20D adds 20D and removes
        /// 5D. That leaves the four necessary fields plus 10D and 20D.
        /// </summary>
        private void RemovePreField(Field replied_field, bool is_x_combo)
        {
            if (!_fields.Contains(replied_field))
            {
                _fields.Add(replied_field);
            }
            for (int i = _fields.Count - 1; i >= 0; i--)
            {
                Field field_i = _fields[i];
                if (!field_i.Equals(X_Field) && !field_i.Equals(Y_Field) && !necessary_fields.Contains(field_i))
                {
                    _fields.Remove(field_i);
                }
            }
        }

        /// <summary>
        /// Runs when an axis field changes, and the index range decides how the field is resolved.
        /// 0 and 1 go through the period combo, 2 to 6 through a Wencai parse of the item text, and
        /// 7 and above through the quarter combo.
        /// </summary>
        private void ComboxBoxSelectionChanged(ComboBox comboBox, ComboBox TimeComboxBox, ComboBox Session_comboBox)
        {
            // Rise and turnover depend on a period. The period combo is shown and enabled, the
            // quarter combo is hidden, and the period handler then resolves the field.
            if (comboBox.SelectedIndex <= 1)
            {
                TimeComboxBox.Visibility = Visibility.Visible;
                TimeComboxBox.IsHitTestVisible = true;
                TimeComboxBox.Opacity = 1;
                Session_comboBox.Visibility = Visibility.Hidden;
                TimeComboxBoxSelectionChanged(comboBox, TimeComboxBox);
            }
            else if (comboBox.SelectedIndex <= 6)
            {
                // Items 2 to 6 take no period. Whichever secondary combo is showing is dimmed and
                // made unclickable but left in place.
                if (TimeComboxBox.IsVisible == true)
                {
                    TimeComboxBox.IsHitTestVisible = false;
                    TimeComboxBox.Opacity = 0.6;
                }
                if (Session_comboBox.IsVisible == true)
                {
                    Session_comboBox.IsHitTestVisible = false;
                    Session_comboBox.Opacity = 0.6;
                }
                // The item's display text is sent unchanged to be parsed into a field.
                WencaiNewParseExpressionRequestArgs args = new WencaiNewParseExpressionRequestArgs((comboBox.SelectedItem as ComboBoxItem).Content.ToString());
                var request = DataService.Current.Provider.SendRequest(args);
                request.DoneUI(new RequestRepliedEventHandler((Requestor _, ReplyData data) =>
                {
                    // The reply's first parsed field becomes the axis field, and the item text
                    // becomes its label. An empty parse leaves the axis unchanged and triggers no
                    // reload.
                    bool is_x_combo = (comboBox == X_comboBox);
                    var reply_data = data as WencaiNewParseExpressionReplyData;
                    GC_Timer_Instance.GetInstance().AddNewRequest(_);
                    if (reply_data.data.Count > 0)
                    {
                        IwencaiField field = reply_data.data[0];
                        if (is_x_combo)
                        {
                            X_Field = field;
                            inner_canvas.sup_visual.XAxisStr = (comboBox.SelectedItem as ComboBoxItem).Content.ToString();
                        }
                        else
                        {
                            Y_Field = field;
                            inner_canvas.sup_visual.YAxisStr = (comboBox.SelectedItem as ComboBoxItem).Content.ToString();
                        }
                        RemovePreField(field, is_x_combo);

                        // Resending with the trimmed field list reloads the plot.
                        securities = _securities;
                    }
                }));
            }
            else if (comboBox.SelectedIndex > 6)
            {
                // Report items need a quarter. The quarter combo replaces the period combo, and
                // the quarter handler resolves the field.
                TimeComboxBox.Visibility = Visibility.Hidden;
                Session_comboBox.Visibility = Visibility.Visible;
                Session_comboBox.IsHitTestVisible = true;
                Session_comboBox.Opacity = 1;
                TimeComboxBoxSelectionChanged(comboBox, Session_comboBox);
            }
        }
        /// <summary>
        /// Resolves the axis field from the field combo and its secondary combo (period or
        /// quarter). Index 0 maps directly to Field_List without a request. Indexes 1 and 7 and
        /// above build a sentence and ask Wencai to parse it.
        /// </summary>
        private void TimeComboxBoxSelectionChanged(ComboBox comboBox, ComboBox TimeComboxBox)
        {
            if (comboBox.SelectedIndex == 0)
            {
                bool is_x_combo = (comboBox == X_comboBox);
                if (is_x_combo)
                {
                    // The period index selects the rise field, e.g. period index 2 gives
                    // ZHANGDIFU_10D. The axis label is the period text plus 涨幅.
                    X_Field = Field_List[TimeComboxBox.SelectedIndex];
                    inner_canvas.sup_visual.XAxisStr = (TimeComboxBox.SelectedItem as ComboBoxItem).Content.ToString() + "涨幅";
                }
                else
                {
                    Y_Field = Field_List[TimeComboxBox.SelectedIndex];
                    inner_canvas.sup_visual.YAxisStr = (TimeComboxBox.SelectedItem as ComboBoxItem).Content.ToString() + "涨幅";
                }
                RemovePreField(Field_List[TimeComboxBox.SelectedIndex], is_x_combo);
                securities = _securities;
            }
            else if (comboBox.SelectedIndex == 1 || (comboBox.SelectedIndex >= 7))
            {
                string SentenceName = string.Empty;
                if (comboBox.SelectedIndex == 1)
                {
                    // The turnover sentence is the period text followed by 换手率(%); the axis label
                    // uses 换手 instead.
                    SentenceName = (TimeComboxBox.SelectedItem as ComboBoxItem).Content.ToString() + "换手率(%)";

                    if (comboBox == X_comboBox)
                    {
                        inner_canvas.sup_visual.XAxisStr = (TimeComboxBox.SelectedItem as ComboBoxItem).Content.ToString() + "换手";
                    }
                    else if (comboBox == Y_comboBox)
                    {
                        inner_canvas.sup_visual.YAxisStr = (TimeComboxBox.SelectedItem as ComboBoxItem).Content.ToString() + "换手";
                    }

                }
                else
                {
                    // Report items combine a converted quarter title with the item text; the axis
                    // label is just the item text.
                    string Item_str = (comboBox.SelectedItem as ComboBoxItem).Content.ToString();
                    string title_str = (TimeComboxBox.SelectedItem as ComboBoxItem).Content.ToString();
                    // Quarter entries are a four-digit year followed by Q and a digit, so the two
                    // characters from index 4 are the quarter part, e.g. Q3. They are read before
                    // the year text is rewritten.
                    string MonthStr = title_str.Substring(4, 2);
                    // The dateTime year gets a 年 suffix, then the Q part is replaced by the
                    // matching 第…季度 text. A current-year Q2 entry thus becomes the year, 年 and
                    // 第二季度.
                    title_str = title_str.Replace(dateTime.Year.ToString(), dateTime.Year.ToString() + "年");
                    if (MonthStr.Contains("1"))
                    {
                        title_str = title_str.Replace(MonthStr, "第一季度");
                    }
                    else if (MonthStr.Contains("2"))
                    {
                        title_str = title_str.Replace(MonthStr, "第二季度");
                    }
                    else if (MonthStr.Contains("3"))
                    {
                        title_str = title_str.Replace(MonthStr, "第三季度");
                    }
                    else if (MonthStr.Contains("4"))
                    {
                        title_str = title_str.Replace(MonthStr, "第四季度");
                    }
                    SentenceName = title_str + Item_str;
                    if (comboBox == X_comboBox)
                    {
                        inner_canvas.sup_visual.XAxisStr = (comboBox.SelectedItem as ComboBoxItem).Content.ToString();
                    }
                    else if (comboBox == Y_comboBox)
                    {
                        inner_canvas.sup_visual.YAxisStr = (comboBox.SelectedItem as ComboBoxItem).Content.ToString();
                    }
                }

                // As for items 2 to 6, the first parsed field replaces the axis field and the plot
                // reloads; an empty parse changes nothing.
                WencaiNewParseExpressionRequestArgs args = new WencaiNewParseExpressionRequestArgs(SentenceName);
                var request = DataService.Current.Provider.SendRequest(args);
                request.DoneUI(new RequestRepliedEventHandler((Requestor _, ReplyData data) =>
                {
                    var reply_data = data as WencaiNewParseExpressionReplyData;
                    GC_Timer_Instance.GetInstance().AddNewRequest(_);
                    if (reply_data.data.Count > 0)
                    {
                        IwencaiField field = reply_data.data[0];
                        bool is_x_combo = (comboBox == X_comboBox);
                        if (is_x_combo)
                        {
                            X_Field = field;
                        }
                        else
                        {
                            Y_Field = field;
                        }
                        RemovePreField(field, is_x_combo);

                        securities = _securities;
                    }
                }));
            }
        }
        #endregion
        #region Menu

        /// <summary>
        /// The 我的 menu holds a fixed 自选股 entry plus two submenus of user blocks and strategy
        /// blocks. The submenus are rebuilt from BlockStockManager each time the menu opens.
        /// </summary>
        private void InitMyComboxBtn()
        {
            MenuItem menu_customself = new MenuItem() { Header = "自选股" };
            MenuItem menu_custom = new MenuItem() { Header = "自定义板块" };
            MenuItem menu_policy = new MenuItem() { Header = "策略板块" };
            MyMenu.Items.Add(menu_customself);
            MyMenu.Items.Add(menu_custom);
            MyMenu.Items.Add(menu_policy);

            this.MyComboxBtn.Content = "自选股";
            MyComboxBtn.Click += delegate (object sender, RoutedEventArgs e)
            {
                MyMenu.PlacementTarget = MyComboxBtn;
                MyMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                MyMenu.IsOpen = true;
            };

            // Choosing 自选股 reloads the self-selected list and resets the button text, which the 我的
            // tab and StartDataFeed both test.
            menu_customself.Click += delegate (object sender, RoutedEventArgs e)
             {
                 ICollection<Security> Selfsecurities = DataService.Current.Provider.selfstock.query();
                 this.securities = Selfsecurities;
                 this.MyComboxBtn.Content = "自选股";
             };
            // Old child items lose their Click handler before Clear, so the discarded items keep
            // no subscription. Each new item carries its Block in Tag and caps the shown name at a
            // width of 120.
            MyMenu.Opened += delegate (object sender, RoutedEventArgs e)
            {
                List<Block> customBlocks = new List<Block>();
                List<BlockStockItem> all_block_list = BlockStockManager.current.GetBlockList();
                foreach (BlockStockItem item in all_block_list)
                {
                    customBlocks.Add(new Block() { id = item.id, name = item.name });
                }
                foreach (MenuItem menuitem in menu_custom.Items)
                {
                    menuitem.Click -= DiyClidrenItemClick;
                }
                menu_custom.Items.Clear();
                foreach (Block block in customBlocks)
                {
                    MenuItem sonCustommenu = new MenuItem()
                    {
                        Header = new Label() { Content = block.name, MaxWidth = 120 },
                        Tag = block
                    };
                    menu_custom.Items.Add(sonCustommenu);
                    sonCustommenu.Click += DiyClidrenItemClick;
                }

                List<Block> strategyBlocks = new List<Block>();
                List<BlockStockItem> all_stragyblock_list = BlockStockManager.current.GetStragyBlockList();
                foreach (BlockStockItem item in all_stragyblock_list)
                {
                    strategyBlocks.Add(new Block() { id = item.id, name = item.name });
                }
                foreach (MenuItem menuitem in menu_policy.Items)
                {
                    menuitem.Click -= DiyClidrenItemClick;
                }
                menu_policy.Items.Clear();
                foreach (Block block in strategyBlocks)
                {
                    MenuItem sonCustommenu = new MenuItem()
                    {
                        Header = new Label() { Content = block.name, MaxWidth = 120 },
                        Tag = block
                    };
                    menu_policy.Items.Add(sonCustommenu);
                    sonCustommenu.Click += DiyClidrenItemClick;
                }

            };


        }

        /// <summary>
        /// The 板块 menu has four block categories whose positions map one to one onto block_list. 行业
        /// starts checked and matches the button's initial text.
        /// </summary>
        private void InitBlockComboxBtn()
        {
            MenuItem menu_industry = new MenuItem() { Header = "行业" };
            MenuItem menu_concept = new MenuItem() { Header = "同花顺指数" };
            MenuItem menu_idea = new MenuItem() { Header = "概念" };
            MenuItem menu_region = new MenuItem() { Header = "地域" };
            BlockMenu.Items.Add(menu_industry);
            BlockMenu.Items.Add(menu_concept);
            BlockMenu.Items.Add(menu_idea);
            BlockMenu.Items.Add(menu_region);
            this.BlockComboxBtn.Content = "行业";
            BlockComboxBtn.Click += delegate (object sender, RoutedEventArgs e)
            {
                BlockMenu.PlacementTarget = BlockComboxBtn;
                BlockMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                BlockMenu.IsOpen = true;
            };
            menu_industry.IsChecked = true;
            // On opening, the check mark is moved to whichever item's header equals the button
            // text.
            BlockMenu.Opened += delegate (object sender, RoutedEventArgs e)
            {
                foreach (MenuItem mItem in BlockMenu.Items)
                {
                    mItem.IsChecked = false;
                    if (mItem.Header.ToString().Equals(this.BlockComboxBtn.Content.ToString()))
                    {
                        mItem.IsChecked = true;
                    }
                }
            };
            foreach (MenuItem item in BlockMenu.Items)
            {
                // Clicking the already-checked category does nothing. Otherwise the check moves to
                // it, the button shows its header, and the block at the same index in block_list
                // is requested.
                item.Click += delegate (object sender, RoutedEventArgs e)
                {
                    if (item.IsChecked)
                        return;
                    foreach (MenuItem mItem in BlockMenu.Items)
                    {
                        mItem.IsChecked = false;
                    }
                    item.IsChecked = true;
                    this.BlockComboxBtn.Content = item.Header.ToString();
                    requestSecuritiesArgs args = new requestSecuritiesArgs(block_list[BlockMenu.Items.IndexOf(item)], RequestType.block_id);
                    Instance.GetSecurity(args).RequestNewMarketIni(new ReqRequestEventHandler((RequestSecuritiy _, ReplyData data) =>
                    {
                        List<Security> list = ((data as MarketSecurities).securities).Where(x => { return !x.IsBad; }).ToList();
                        this.securities = list;
                    }));
                };
            }
        }
        /// <summary>
        /// Block index lists in the same order as the 板块 menu items.
        /// </summary>
        List<Block> block_list = new List<Block>() { Blocks.hy_index_bk, Blocks.jalsavan_hszs_bk, Blocks.gn_index_bk, Blocks.dy_index_bk };
        /// <summary>
        /// One-shot retry timer; its Tick handler in the constructor calls do_request.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();
        /// <summary>
        /// Each 个股 category holds one child item whose header is a block picker built by
        /// Weldalio.Sdk.BlockMenu. The child's highlight brushes are set transparent so hovering
        /// over the embedded picker paints no highlight.
        /// </summary>
        private void InitQuotationComboxBtn()
        {

            MenuItem menu_industryq = new MenuItem() { Header = "行业" };
            MenuItem menu_conceptq = new MenuItem() { Header = "概念" };
            MenuItem menu_regionq = new MenuItem() { Header = "地域" };
            QuotationMenu.Items.Add(menu_industryq);
            QuotationMenu.Items.Add(menu_conceptq);
            QuotationMenu.Items.Add(menu_regionq);
            this.QuotationComboxBtn.Content = "半导体及元件";
            QuotationComboxBtn.Click += delegate (object sender, RoutedEventArgs e)
            {
                QuotationMenu.PlacementTarget = QuotationComboxBtn;
                QuotationMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                QuotationMenu.IsOpen = true;
            };

            MenuItem industryMenuItem = new MenuItem();
            MenuItem conceptMenuItem = new MenuItem();
            MenuItem regionMenuItem = new MenuItem();
            industryMenuItem.Resources["MenuItem.Highlight.Background"] = System.Windows.Media.Brushes.Transparent;
            industryMenuItem.Resources["MenuItem.Highlight.Border"] = System.Windows.Media.Brushes.Transparent;
            conceptMenuItem.Resources["MenuItem.Highlight.Background"] = System.Windows.Media.Brushes.Transparent;
            conceptMenuItem.Resources["MenuItem.Highlight.Border"] = System.Windows.Media.Brushes.Transparent;
            regionMenuItem.Resources["MenuItem.Highlight.Background"] = System.Windows.Media.Brushes.Transparent;
            regionMenuItem.Resources["MenuItem.Highlight.Border"] = System.Windows.Media.Brushes.Transparent;
            menu_industryq.Items.Add(industryMenuItem);
            menu_conceptq.Items.Add(conceptMenuItem);
            menu_regionq.Items.Add(regionMenuItem);

            Weldalio.Sdk.BlockMenu industry_get_menu = new Weldalio.Sdk.BlockMenu();
            Weldalio.Sdk.BlockMenu concept_get_menu = new Weldalio.Sdk.BlockMenu();
            Weldalio.Sdk.BlockMenu region_get_menu = new Weldalio.Sdk.BlockMenu();
            industryMenuItem.Header = industry_get_menu.make_region_menu(600, BlockMenuType.industry_screen, this);
            conceptMenuItem.Header = concept_get_menu.make_region_menu(600, BlockMenuType.swall_screen, this);
            regionMenuItem.Header = region_get_menu.make_region_menu(250, BlockMenuType.address_screen, this);
        }
        /// <summary>
        /// Builds a labelled combo from localization keys. It selects DefaultSelectedIndex before
        /// any SelectionChanged handler is attached.
        /// </summary>
        private DockPanel MakeComboxPanel(List<string> comboxitems, ComboBox combobox, string textname, int DefaultSelectedIndex)
        {
            DockPanel panel = new DockPanel();
            TextBlock t_block = new TextBlock() { Text = textname, Height = 25, Margin = new Thickness(10, 0, 0, 0) };
            combobox.Height = 25;
            combobox.Width = 115;
            combobox.Margin = new Thickness(5, 0, 5, 0);
            t_block.SetForegroundKey("Brush.Text");
            foreach (string item in comboxitems)
            {
                ComboBoxItem comboitem = new ComboBoxItem();
                comboitem.set_ui_text(item);
                combobox.Items.Add(comboitem);
            }
            combobox.SelectedIndex = DefaultSelectedIndex;
            DockPanel.SetDock(t_block, Dock.Left);
            DockPanel.SetDock(combobox, Dock.Left);
            panel.Children.Add(t_block);
            panel.Children.Add(combobox);
            panel.Margin = new Thickness(0, 8, 0, 8);
            return panel;
        }
        /// <summary>
        /// Like MakeComboxPanel, but puts the period combo and the quarter combo in one Grid cell
        /// so the two can swap visibility in place. The quarter combo starts at its first entry,
        /// the newest quarter.
        /// </summary>
        private DockPanel MakeTimeComboxPanel(List<string> comboxitems, ComboBox combobox, ComboBox Sessioncombobox, string textname, int DefaultSelectedIndex)
        {
            Grid timePanel = new Grid();
            DockPanel panel = new DockPanel();
            TextBlock name_block = new TextBlock() { Text = textname, Height = 25, Margin = new Thickness(10, 0, 0, 0) };
            name_block.SetForegroundKey("Brush.Text");


            combobox.Height = 25;
            combobox.Width = 115;
            combobox.Margin = new Thickness(5, 0, 5, 0);

            foreach (string item in comboxitems)
            {
                ComboBoxItem comboitem = new ComboBoxItem();
                comboitem.set_ui_text(item);
                combobox.Items.Add(comboitem);
            }
            AddComboxItemsByTime(ref Sessioncombobox);
            Sessioncombobox.Height = 25;
            Sessioncombobox.Width = 115;
            Sessioncombobox.Margin = new Thickness(5, 0, 5, 0);

            combobox.SelectedIndex = DefaultSelectedIndex;
            Sessioncombobox.SelectedIndex = 0;

            timePanel.Children.Add(combobox);
            timePanel.Children.Add(Sessioncombobox);

            DockPanel.SetDock(name_block, Dock.Left);
            DockPanel.SetDock(timePanel, Dock.Left);
            panel.Children.Add(name_block);
            panel.Children.Add(timePanel);
            panel.Margin = new Thickness(0, 8, 0, 8);
            return panel;
        }
        /// <summary>
        /// Fills the quarter combo with the last four report quarters, newest first, chosen by the
        /// month of dateTime. For example, in May of year Y the list is YQ1, (Y-1)Q4, (Y-1)Q3,
        /// (Y-1)Q2.
        /// </summary>
        private void AddComboxItemsByTime(ref ComboBox comboBox)
        {
            string Year_str = dateTime.Year.ToString();
            string LYear_str = (dateTime.Year - 1).ToString();
            List<string> ContentList = new List<string>();
            if (dateTime.Month >= 1 && dateTime.Month < 4)
            {
                //去年年报，q3，q2，q1
                ContentList = new List<string>() { LYear_str + "Q4", LYear_str + "Q3", LYear_str + "Q2", LYear_str + "Q1" };
            }
            else if (dateTime.Month >= 4 && dateTime.Month < 7)
            {
                ContentList = new List<string>() { Year_str + "Q1", LYear_str + "Q4", LYear_str + "Q3", LYear_str + "Q2" };
            }

            else if (dateTime.Month >= 7 && dateTime.Month < 10)
            {
                ContentList = new List<string>() { Year_str + "Q2", Year_str + "Q1", LYear_str + "Q4", LYear_str + "Q3" };
            }
            else
            {
                //今年q3,q2,q1，去年年报
                ContentList = new List<string>() { Year_str + "Q3", Year_str + "Q2", Year_str + "Q1", LYear_str + "Q4" };
            }
            foreach (string str in ContentList)
            {
                ComboBoxItem item = new ComboBoxItem() { Content = str };
                comboBox.Items.Add(item);
            }
        }
        #endregion


        //行情库
        private ICollection<Field> necessary_fields = new List<Field>() { QuoteField.latest, QuoteField.rise_percentage, QuoteField.security_name, QuoteField.rise_amount };//取数函数必须有的字段
        /// <summary>
        /// Fields sent with each realtime request: necessary_fields plus the current X and Y
        /// fields. RemovePreField maintains this list, and its initial 5-day and 10-day rise fields
        /// match X_Field and Y_Field below.
        /// </summary>
        private List<Field> _fields = new List<Field>() { QuoteField.latest, QuoteField.rise_percentage, QuoteField.security_name, QuoteField.rise_amount, QuoteField.ZHANGDIFU_5D, QuoteField.ZHANGDIFU_10D };
        Field X_Field = QuoteField.ZHANGDIFU_5D;
        Field Y_Field = QuoteField.ZHANGDIFU_10D;
        /// <summary>
        /// Block used by the 我的 tab when it is not showing 自选股; while it is Blocks.bad, that branch
        /// loads nothing.
        /// </summary>
        Block MyRadioCurrentBlock = Blocks.bad;
        ICollection<Security> _securities = new List<Security>();
        /// <summary>
        /// Reset to true on each assignment that sends a request. The first empty reply flips it to
        /// false and schedules one retry.
        /// </summary>
        bool is_first_request = true;
        private DateTime dateTime = DateTime.Now;
        /// <summary>
        /// Displays 个股数 with the count set by FillData, or 0 when nothing is plotted.
        /// </summary>
        private TextBlock NameTextBlock = new TextBlock() { Text = "个股数：", VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new System.Windows.Thickness(10, 7, 0, 8) };
        public override void MarketChanged(string market) { }
        /// <summary>
        /// Reloads when the feed starts. The 我的 tab re-reads its source, since the self-selected
        /// list or block contents can differ from before. The other tabs resend the stored list
        /// through the setter.
        /// </summary>
        public override void StartDataFeed()
        {
            if (MyRadioButton.IsChecked == true)
            {
                if (MyComboxBtn.Content.ToString() == "自选股")
                {
                    ICollection<Security> Selfsecurities = DataService.Current.Provider.selfstock.query();
                    this.securities = Selfsecurities;
                }
                else if (!MyRadioCurrentBlock.IsBad)
                {
                    List<Security> blocks = BlockStockManager.current.GetBlockSecurities(MyRadioCurrentBlock.id);
                    blocks = blocks.Where(code => { return !code.IsBad; }).ToList();
                    this.securities = blocks;
                }

            }
            else
            {
                this.securities = _securities;
            }
        }
        public override void StopDataFeed()
        {

        }
        /// <summary>
        /// Turns one security's field values into a security_data record. The values of the current
        /// X_Field and Y_Field become the coordinates, and the necessary fields fill name, price
        /// and changes. The record is added first and removed again when a coordinate is NaN or the
        /// name is empty, so only plottable securities stay in list_sedata.
        /// </summary>
        public void update_single_security_data(Security replied_security, Dictionary<Field, FieldValue> fields_data, List<security_data> list_sedata)
        {
            security_data sedata = new security_data() { se = replied_security };
            list_sedata.Add(sedata);
            foreach (KeyValuePair<Field, FieldValue> pkvv in fields_data)
            {
                Field field = pkvv.Key;
                if (X_Field.Equals(field))
                {
                    sedata.x_value = pkvv.Value.ValueAs<double>();
                }
                if (Y_Field.Equals(field))
                {
                    sedata.y_value = pkvv.Value.ValueAs<double>();
                }
                if (field == QuoteField.security_name)
                {
                    sedata.security_name = pkvv.Value.ToString();
                }
                if (field == QuoteField.latest)
                {
                    sedata.latest = pkvv.Value.ValueAs<double>();
                }
                if (field == QuoteField.rise_percentage)
                {
                    sedata.rise_precent = pkvv.Value.ValueAs<double>();
                }
                if (field == QuoteField.rise_amount)
                {
                    sedata.rise_amount = pkvv.Value.ValueAs<double>();
                }
            }
            if (double.IsNaN(sedata.x_value) || double.IsNaN(sedata.y_value) || string.IsNullOrEmpty(sedata.security_name))
            {
                list_sedata.Remove(sedata);
            }

        }
        /// <summary>
        /// Shows the plot from full_data: hides the loading view, re-enables the left panel, draws
        /// axes and points, and updates the count. When full_data is null it does nothing and
        /// leaves the current visibility as it is.
        /// </summary>
        private void FillData()
        {
            if (full_data != null)
            {
                _enemies.Visibility = Visibility.Hidden;
                out_canvas.Visibility = Visibility.Visible;
                inner_canvas.Visibility = Visibility.Visible;
                left_gird.IsHitTestVisible = true;
                inner_canvas.startplot(full_data);
                out_canvas.makeSecurityButton(full_data);
                NameTextBlock.Text = "个股数：" + full_data.reply_data.Count.ToString()+ "只";
            }


        }
        /// <summary>
        /// Sends the realtime request for the current securities and _fields. It cancels any
        /// earlier request, resets both gate flags, starts the minimum-display timer and shows the
        /// loading view. The reply builds the records and bounds; UI-facing state is changed
        /// through Dispatcher.BeginInvoke.
        /// </summary>
        private void do_request()
        {
            if (data_requestor != null)
            {
                data_requestor.Cancel();
                data_requestor = null;
            }
            is_timer_end = false;
            is_data_replied = false;    
            timer.Start();
            // The left panel stays unclickable until FillData or an empty non-first reply
            // re-enables it, so no new range or axis choice starts mid-request.
            left_gird.IsHitTestVisible = false;
            _enemies.Visibility = Visibility.Visible;
            out_canvas.Visibility = Visibility.Hidden;
            inner_canvas.Visibility = Visibility.Hidden;
            RealtimeRequestArgs args = new RealtimeRequestArgs(securities, _fields);
            data_requestor = DataService.Current.Provider.SendRequest(args);
            data_requestor.RequestReplied(new RequestRepliedEventHandler((Requestor _, ReplyData data) =>
            {
                var reply_data = data as RealtimeReplyData;
                List<security_data> list_sedata = new List<security_data>();
                foreach (var pair in reply_data.data)
                {
                    update_single_security_data(pair.Key, pair.Value, list_sedata);
                }
                // Extremes start at the opposite limits, so the first record replaces both.
                double max_x_value = Double.MinValue;
                double min_x_vlaue = Double.MaxValue;
                double max_y_value = Double.MinValue;
                double min_y_vlaue = Double.MaxValue;
                // For the first empty reply of a new security set, the 3-second retry is scheduled
                // and the loading view stays, because is_data_replied remains false. A later empty
                // reply clears full_data, hides everything and shows a count of zero.
                if (list_sedata.Count == 0)
                {
                    this.Dispatcher.BeginInvoke((Action)(() =>
                   {
                       if (is_first_request == true)
                       {
                           is_first_request = false;
                           dispatcherTimer.Start();
                       }
                       else
                       {

                           is_data_replied = true;
                           this.full_data = null;
                           _enemies.Visibility = Visibility.Hidden;
                           out_canvas.Visibility = Visibility.Hidden;
                           inner_canvas.Visibility = Visibility.Hidden;
                           left_gird.IsHitTestVisible = true;
                           NameTextBlock.Text = "个股数：0只";
                       }
                   }));
                    return;
                }
                foreach (security_data sedata in list_sedata)
                {
                    max_x_value = Math.Max(max_x_value, sedata.x_value);
                    min_x_vlaue = Math.Min(min_x_vlaue, sedata.x_value);
                    max_y_value = Math.Max(max_y_value, sedata.y_value);
                    min_y_vlaue = Math.Min(min_y_vlaue, sedata.y_value);
                }
                // This local shadows the field; the field is only replaced on the UI thread below.
                full_security_data full_data = new full_security_data() { reply_data = list_sedata };
                // Each axis is padded on both sides by 10% of its span. For example, x values from
                // 2 to 8 give dx = 0.6 and bounds from 1.4 to 8.6.
                double dx = (max_x_value - min_x_vlaue) * 0.1;
                double dy = (max_y_value - min_y_vlaue) * 0.1;
                full_data.x_max = max_x_value + dx;
                full_data.x_min = min_x_vlaue - dx;
                full_data.y_max = max_y_value + dy;
                full_data.y_min = min_y_vlaue - dy;
                // A zero span (all x equal, or a single security) would give an empty axis. A
                // value near zero becomes -0.1 to 0.1; otherwise the bounds widen by 10% away from
                // zero, so 5 gives 4.5 to 5.5 and -5 gives -5.5 to -4.5.
                if (full_data.x_max == full_data.x_min)
                {
                    if (full_data.x_max > -0.00000001 && full_data.x_max < 0.00000001)
                    {
                        full_data.x_max = 0.1;
                        full_data.x_min = -0.1;
                    }
                    else
                    {
                        full_data.x_max = full_data.x_max > 0 ? full_data.x_max * 1.1 : full_data.x_max * 0.9;
                        full_data.x_min = full_data.x_min > 0 ? full_data.x_min * 0.9 : full_data.x_min * 1.1;
                    }
                }
                // Same handling for a zero y span.
                if (full_data.y_max == full_data.y_min)
                {
                    if (full_data.y_max > -0.00000001 && full_data.y_max < 0.00000001)
                    {
                        full_data.y_max = 0.1;
                        full_data.y_min = -0.1;
                    }
                    else
                    {
                        full_data.y_max = full_data.y_max > 0 ? full_data.y_max * 1.1 : full_data.y_max * 0.9;
                        full_data.y_min = full_data.y_min > 0 ? full_data.y_min * 0.9 : full_data.y_min * 1.1;
                    }
                }
                // Stores the result and marks the reply done. If the two-second timer has already
                // run out it draws now; otherwise the timer tick draws.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    this.full_data = full_data;
                    is_data_replied= true;
                    if(is_timer_end == true)
                    {
                        FillData();
                    }
                })); 
            }));
        }
    }
}
