using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
using Weldalio.Sdk.ModuleModel;
using System.Timers;
using Weldalio.Sdk;
using System.ComponentModel;
using System.Collections;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using Weldalio.Sdk.Misc;
using Weldalio.Sdk.Controls;
using System.Windows.Markup;
using System.ComponentModel.DataAnnotations;
using Weldalio.Core;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.UI.Controls;
using ReplyData = Weldalio.Sdk.ReplyData;
using Theme = Weldalio.UI.Theme;
using PageNames = Weldalio.Context.Misc.PageNames;
using Weldalio.DataModel.Business;

namespace Module.LimitUpperGrid
{
    public class LimitUpperGridWidget : Widget, ISecuritySettable, ISetGridType
    {
        /// <summary>
        /// Six-character sample string. It is measured once to get the width limit used by the name
        /// and ztReason columns.
        /// </summary>
        private static string TestText = "国国国国国国";
        /// <summary>
        /// Data context for the bindings that init_bar places on scroll_bar. on_preview_key_down
        /// also reads its portview_size.
        /// </summary>
        public scroll_bar_manager manager = new scroll_bar_manager();

        /// <summary>
        /// Measured with the theme's smallest font size. Its Width becomes the MaxWidth of the name
        /// cell text, so long names are clipped at about six characters, and the MinWidth of the
        /// ztReason cell text.
        /// </summary>
        private FormattedText size = OS.make_formatted_text(TestText, Brushes.White, Theme.GetFontSize("FontSize.Smallest"));
        /// <summary>
        /// Starts as a standalone ScrollBar. GetScrollbar replaces it with the grid's own
        /// horizontal scroll bar whenever that part can be found, and otherwise returns it
        /// unchanged.
        /// </summary>
        private ScrollBar scroll_bar = new ScrollBar();

        /// <summary>
        /// Backing field of CurrentSecurity. Row_MouseEnter sets it to the hovered row's security,
        /// and go_to_quotation_page and handle_go_to_quotation_page read it to choose which row to
        /// open.
        /// </summary>
        public Weldalio.Core.Security _CurrentSecurity = new Security((Market)"", new Code(""));

        //删除,加入自选股
        private MenuItem StockDelMenu = new MenuItem();
        /// <summary>
        /// Submenu layout: MaxCount block slots first, then a separator, then the new-block item.
        /// The SubmenuOpened handler relies on this order when it indexes the separator at Count -
        /// 2 and the slots at 0..MaxCount-1.
        /// </summary>
        private MenuItem StockBlockMenu = new MenuItem();
        DispatcherTimer mini_Gene_popup_timer;
        /// <summary>
        /// Cell hit by the last right-click, or null when that click missed a cell.
        /// ContextMenuOpening refuses to open without it and then clears it, so every opening needs
        /// a fresh right-click on a cell.
        /// </summary>
        DataGridCell DataGridCell;
        /// <summary>
        /// Column whose header currently carries a sort arrow. ResetHeader sets it to the column
        /// with the 涨幅 header, Sorting sets it to the clicked column, the refresh methods use it to
        /// choose the re-sort key, and navigation maps its SortMemberPath to a quote field.
        /// </summary>
        DataGridColumn last_column;
        /// <summary>
        /// Maps display position to column. Entries are added in creation order as columns are
        /// generated and are rewritten when the user drags a column. The scroll helpers read keys
        /// 0..Count-1, so they expect the keys to be contiguous.
        /// </summary>
        Dictionary<int, DataGridColumn> _column_disply_index = new Dictionary<int, DataGridColumn>();
        /// <summary>
        /// Direction of the last custom sort. It starts as Descending, matching the arrow
        /// ResetHeader puts on the rise-percentage header, and data refreshes reuse it so a re-sort
        /// keeps the same order.
        /// </summary>
        ListSortDirection lastSortDirection = ListSortDirection.Descending;
        /// <summary>
        /// SortMemberPath of the last custom sort. CustomSorting compares the clicked column
        /// against it to decide between toggling the direction and restarting at Ascending.
        /// </summary>
        string lastSortMemberPath = null;

        /// <summary>
        /// A System.Timers.Timer, so Elapsed runs on a thread-pool thread rather than the UI
        /// thread. The interval is set in the constructor, and the timer only runs between
        /// StartDataFeed and StopDataFeed.
        /// </summary>
        private Timer _timer = new Timer();
        /// <summary>
        /// Preview widget created from another module. It is hosted inside LimitGenePopup and
        /// receives the hovered row's security through ISecuritySettable.
        /// </summary>
        private Widget LimitGene;
        /// <summary>
        /// Created lazily on the first hover over a cell, so it stays null until then.
        /// </summary>
        private Popup LimitGenePopup;

        public ICollection<Security> _securities;

        /// <summary>
        /// Security that drives all requests. do_request and StartDataFeed do nothing while it
        /// IsBad. In Yestoday mode its daily candles and trade date decide which date the HTTP list
        /// is asked for.
        /// </summary>
        private Security _security;
        /// <summary>
        /// HTTP requestor for the dated yesterday list, assigned inside Handle_YestodayLimitUpper.
        /// do_request returns whatever this holds at call time, which is the one from an earlier
        /// cycle, or null before the first.
        /// </summary>
        private Requestor reqYesToday;

        /// <summary>
        /// Columns are generated automatically from the item type's properties each time
        /// ItemsSource is set. The AutoGeneratingColumn handler below replaces most of them.
        /// </summary>
        private DataGrid data_grid = new DataGrid()
        {
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            CanUserAddRows = false,
            CanUserResizeColumns = true
        };
        /// <summary>
        /// Rows for the TodayLimit and BreakLimit modes. Sorting and refreshes empty it and refill
        /// it in order, so the grid keeps this same instance as its ItemsSource.
        /// </summary>
        private ObservableCollection<TodayUpperSecurityData> limitDatas = new ObservableCollection<TodayUpperSecurityData>();
        /// <summary>
        /// Rows for the Yestoday mode. It is kept the same way as limitDatas, by clearing and
        /// re-adding items instead of being replaced.
        /// </summary>
        private ObservableCollection<LimitUpperSecurityData> limitYesTodayDatas = new ObservableCollection<LimitUpperSecurityData>();

        /// <summary>
        /// Wires the grid's events and creates the preview widget, but sends no request. Data first
        /// arrives after security is set or StartDataFeed runs.
        /// </summary>
        public LimitUpperGridWidget(ViewableModule parent_module)
            : base(parent_module)
        {
            // 30000 ms, so do_request is repeated every 30 seconds while the timer runs.
            _timer.Interval = 30000;
            // The widget is looked up by module key and cast with as. If it does not implement
            // IShowGene, the next line throws inside this constructor.
            LimitGene = ModuleHost.GetViewableModule(InternalKeys.LimitupGene).CreateWidget();
            (LimitGene as IShowGene).isShowGene = false;
            LimitGene.CastGroup = WidgetGroups.InLayout;
            _timer.Elapsed += new ElapsedEventHandler(_timer_elapsed);

            // When a column is dragged, every column whose position shifts raises this event, so
            // after all of them the map again gives the column at each display position.
            data_grid.ColumnDisplayIndexChanged += new EventHandler<DataGridColumnEventArgs>((sender, e) => 
            {
                _column_disply_index[e.Column.DisplayIndex] = e.Column;
            });

            // Called once per public property of the item type, before that column is added to the
            // grid. Every column gets a DataGridColumnHeader built here, so the sort code can read
            // header text from Content and append arrows to it.
            data_grid.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>((sender, e) => 
            {
                string Header = e.PropertyName;
                // The column will be appended, so the current count is its position. For example,
                // the third generated property gets index 2, including hidden columns.
                int index = data_grid.Columns.Count;
                DataGridColumnHeader Header_Control = new DataGridColumnHeader();
                // Finds the property by name on the component type through reflection. If it
                // carries a DisplayAttribute, that Name becomes the header text; otherwise the raw
                // property name is kept.
                PropertyInfo propertie = (e.PropertyDescriptor as PropertyDescriptor).ComponentType.GetProperties().FirstOrDefault(x =>
                    {
                        return x.Name == e.PropertyName;
                    });
                if (propertie != null)
                {
                    var showName = propertie.GetCustomAttributes(true).OfType<DisplayAttribute>().FirstOrDefault();
                    if (showName != null)
                    {
                        Header = showName.Name;
                    }
                }

                // ztTime becomes a template column whose right-aligned text comes from
                // cell_DateTimeText_converter. That converter divides a long millisecond value by
                // 1000 and shows it as HH:mm:ss. Sorting still uses the raw ztTime property.
                if (e.PropertyName == "ztTime")
                {
                    System.Windows.Style ss = new Style(typeof(TextBlock));
                    Setter setters = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    ss.Setters.Add(setters);
                    (e.Column as DataGridTextColumn).ElementStyle = ss;

                    DataGridTemplateColumn tp_Date_Column = new DataGridTemplateColumn();
                    DataTemplate ItemTemplate = new DataTemplate();
                    FrameworkElementFactory CreateTextblock = new FrameworkElementFactory(typeof(TextBlock));
                    Binding countryBinding = new Binding(e.PropertyName) { Converter = new cell_DateTimeText_converter() };

                    CreateTextblock.SetValue(TextBlock.TextProperty, countryBinding);
                    CreateTextblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                    CreateTextblock.SetResourceReference(TextBlock.ForegroundProperty, "Brush.Macro");
                    ItemTemplate.VisualTree = CreateTextblock;
                    tp_Date_Column.CellTemplate = ItemTemplate;
                    tp_Date_Column.CanUserSort = true;
                    tp_Date_Column.SortMemberPath = "ztTime";
                    // limitUpperType is already the new mode here, because its setter stores
                    // _limitUpperType before assigning ItemsSource, and that assignment is what
                    // triggers generation. Only the Yestoday mode gets a tooltip.
                    Header_Control.ToolTip = limitUpperType == LimitUpperType.Yestoday ? "昨日最终涨停时间" : null;
                    e.Column = tp_Date_Column;
                }

                // scztTime gets the same time-of-day template as ztTime, without a tooltip.
                if (e.PropertyName == "scztTime")
                {
                    System.Windows.Style ss = new Style(typeof(TextBlock));
                    Setter setters = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    ss.Setters.Add(setters);
                    (e.Column as DataGridTextColumn).ElementStyle = ss;

                    DataGridTemplateColumn tp_Date_Column = new DataGridTemplateColumn();
                    DataTemplate ItemTemplate = new DataTemplate();
                    FrameworkElementFactory CreateTextblock = new FrameworkElementFactory(typeof(TextBlock));
                    Binding countryBinding = new Binding(e.PropertyName) { Converter = new cell_DateTimeText_converter() };

                    CreateTextblock.SetValue(TextBlock.TextProperty, countryBinding);
                    CreateTextblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                    CreateTextblock.SetResourceReference(TextBlock.ForegroundProperty, "Brush.Macro");
                    ItemTemplate.VisualTree = CreateTextblock;
                    tp_Date_Column.CellTemplate = ItemTemplate;
                    tp_Date_Column.CanUserSort = true;
                    tp_Date_Column.SortMemberPath = e.PropertyName;
                    e.Column = tp_Date_Column;
                }

                // kbcs and security stay in the item data but are not shown. The hidden security
                // column is still read by the name cell's foreground binding.
                if (e.PropertyName == "kbcs")
                {
                    e.Column.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (e.PropertyName == "security")
                {
                    e.Column.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (e.PropertyName == "lxztDays" && limitUpperType == LimitUpperType.TodayLimit)
                {
                    e.Column.Visibility = System.Windows.Visibility.Collapsed;
                }

                // The name cell is left-aligned and capped at the measured six-character width.
                // Its colour comes from binding to the row's security through
                // cell_SecurityName_converter, so stocks in the self-selected list get a different
                // brush.
                if (e.PropertyName == "name")
                {
                    System.Windows.Style ss = new Style(typeof(TextBlock));
                    Setter setters = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    ss.Setters.Add(setters);
                    (e.Column as DataGridTextColumn).ElementStyle = ss;

                    DataGridTemplateColumn tp_Date_Column = new DataGridTemplateColumn();
                    DataTemplate ItemTemplate = new DataTemplate();
                    FrameworkElementFactory CreateTextblock = new FrameworkElementFactory(typeof(TextBlock));
                    Binding countryBinding = new Binding(e.PropertyName);

                    CreateTextblock.SetValue(TextBlock.TextProperty, countryBinding);
                    CreateTextblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
                    CreateTextblock.SetValue(TextBlock.MaxWidthProperty, size.Width + 0);
                    Binding securityBinding = new Binding("security") { Converter = new cell_SecurityName_converter() };
                    CreateTextblock.SetValue(TextBlock.ForegroundProperty, securityBinding);
                    ItemTemplate.VisualTree = CreateTextblock;
                    tp_Date_Column.CellTemplate = ItemTemplate;
                    tp_Date_Column.CanUserSort = true;
                    tp_Date_Column.SortMemberPath = e.PropertyName;
                    e.Column = tp_Date_Column;
                }

                // lxztDays is collapsed in every mode at this point, whatever the mode check above
                // did.
                if (e.PropertyName == "lxztDays")
                {
                    e.Column.Visibility = System.Windows.Visibility.Collapsed;
                }

                // ztReason is left-aligned and given at least the six-character sample width, so
                // short reasons do not shrink the column below that.
                if (e.PropertyName == "ztReason")
                {
                    System.Windows.Style ss = new Style(typeof(TextBlock));
                    Setter setters = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    ss.Setters.Add(setters);
                    (e.Column as DataGridTextColumn).ElementStyle = ss;

                    DataGridTemplateColumn tp_Date_Column = new DataGridTemplateColumn();
                    DataTemplate ItemTemplate = new DataTemplate();
                    FrameworkElementFactory CreateTextblock = new FrameworkElementFactory(typeof(TextBlock));
                    Binding countryBinding = new Binding(e.PropertyName);

                    CreateTextblock.SetValue(TextBlock.TextProperty, countryBinding);
                    CreateTextblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Left);
                    CreateTextblock.SetValue(TextBlock.MinWidthProperty, size.Width + 0);
                    CreateTextblock.SetResourceReference(TextBlock.ForegroundProperty, "Brush.Text");
                    ItemTemplate.VisualTree = CreateTextblock;
                    tp_Date_Column.CellTemplate = ItemTemplate;
                    tp_Date_Column.CanUserSort = true;
                    tp_Date_Column.SortMemberPath = e.PropertyName;
                    e.Column = tp_Date_Column;
                }

                // Rise percentage text is formatted by cell_RisePercentText_converter, and its
                // colour by cell_RisePercentTextColor_converter, from the same string value.
                if (e.PropertyName == "rise_percentage")
                {
                    System.Windows.Style ss = new Style(typeof(TextBlock));
                    Setter setters = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    ss.Setters.Add(setters);
                    (e.Column as DataGridTextColumn).ElementStyle = ss;

                    DataGridTemplateColumn tp_Date_Column = new DataGridTemplateColumn();
                    DataTemplate ItemTemplate = new DataTemplate();
                    FrameworkElementFactory CreateTextblock = new FrameworkElementFactory(typeof(TextBlock));
                    Binding riseBinding = new Binding(e.PropertyName) { Converter = new cell_RisePercentText_converter() };
                    Binding foreBing = new Binding(e.PropertyName) { Converter = new cell_RisePercentTextColor_converter() };

                    CreateTextblock.SetValue(TextBlock.TextProperty, riseBinding);
                    CreateTextblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                    CreateTextblock.SetValue(TextBlock.ForegroundProperty, foreBing);
                    ItemTemplate.VisualTree = CreateTextblock;
                    tp_Date_Column.CellTemplate = ItemTemplate;
                    tp_Date_Column.CanUserSort = true;
                    tp_Date_Column.SortMemberPath = e.PropertyName;
                    e.Column = tp_Date_Column;
                }

                // Latest price is shown with two decimals but coloured from rise_percentage, so
                // price and change share the row's rise, fall or flat colour.
                if (e.PropertyName == "last_price")
                {
                    System.Windows.Style ss = new Style(typeof(TextBlock));
                    Setter setters = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    ss.Setters.Add(setters);
                    (e.Column as DataGridTextColumn).ElementStyle = ss;
                    DataGridTemplateColumn tp_Date_Column = new DataGridTemplateColumn();
                    DataTemplate ItemTemplate = new DataTemplate();
                    FrameworkElementFactory CreateTextblock = new FrameworkElementFactory(typeof(TextBlock));
                    Binding countryBinding = new Binding(e.PropertyName) { Converter = new cell_CellFormat_converter() };
                    Binding foreBing = new Binding("rise_percentage") { Converter = new cell_RisePercentTextColor_converter() };

                    CreateTextblock.SetValue(TextBlock.TextProperty, countryBinding);
                    CreateTextblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                    CreateTextblock.SetValue(TextBlock.ForegroundProperty, foreBing);
                    ItemTemplate.VisualTree = CreateTextblock;
                    tp_Date_Column.CellTemplate = ItemTemplate;
                    tp_Date_Column.CanUserSort = true;
                    tp_Date_Column.SortMemberPath = e.PropertyName;
                    e.Column = tp_Date_Column;
                }

                // fcb and flb are doubles shown with two decimals. Their header tooltips differ
                // per mode and describe what each ratio is computed from.
                if (e.PropertyName == "fcb" || e.PropertyName == "flb")
                {
                    System.Windows.Style ss = new Style(typeof(TextBlock));
                    Setter setters = new Setter(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                    ss.Setters.Add(setters);
                    (e.Column as DataGridTextColumn).ElementStyle = ss;

                    DataGridTemplateColumn tp_Date_Column = new DataGridTemplateColumn();
                    DataTemplate ItemTemplate = new DataTemplate();
                    FrameworkElementFactory CreateTextblock = new FrameworkElementFactory(typeof(TextBlock));
                    Binding countryBinding = new Binding(e.PropertyName) { Converter = new cell_CellDoubleFormat_converter() };

                    CreateTextblock.SetValue(TextBlock.TextProperty, countryBinding);
                    CreateTextblock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
                    CreateTextblock.SetResourceReference(TextBlock.ForegroundProperty, "Brush.Macro");
                    ItemTemplate.VisualTree = CreateTextblock;
                    tp_Date_Column.CellTemplate = ItemTemplate;
                    tp_Date_Column.CanUserSort = true;
                    tp_Date_Column.SortMemberPath = e.PropertyName;
                    if (e.PropertyName == "fcb")
                    {
                        Header_Control.ToolTip = limitUpperType == LimitUpperType.Yestoday ? "日封单量/日成交量（%）（上一交易日数据）" : "封单金额/日成交额";
                    }
                    else
                    {
                        Header_Control.ToolTip = limitUpperType == LimitUpperType.Yestoday ? "封单手数/流通股本（%）（上一交易日数据）" : "封单手数/流通股本（%）";
                    }
                    e.Column = tp_Date_Column;
                }
                // Fixed widths: 70 for name, price and rise, 94 for the two times and the reason,
                // 84 for the two ratios. Any other column keeps the DataGrid's default width.
                if (e.PropertyName == "name" || e.PropertyName == "last_price" || e.PropertyName == "rise_percentage")
                {
                    e.Column.Width = 70;
                }
                else if(e.PropertyName=="scztTime" || e.PropertyName == "ztReason" || e.PropertyName == "ztTime")
                {
                    e.Column.Width = 94;
                }
                else if (e.PropertyName=="fcb" || e.PropertyName == "flb")
                {
                    e.Column.Width = 84;
                }

                // Header content alignment follows the cells: left for the two text columns and
                // right for every other column.
                if (e.PropertyName == "name" || e.PropertyName == "ztReason")
                {
                    HorizontalAlignment horizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    Header_Control.SetValue(Control.HorizontalContentAlignmentProperty, horizontalAlignment);
                }
                else
                {
                    HorizontalAlignment horizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    Header_Control.SetValue(Control.HorizontalContentAlignmentProperty, horizontalAlignment);
                }
                // Registers the final column, which may be the template replacement, under its
                // creation index so the scroll helpers can find it.
                _column_disply_index[index] = e.Column;
                Header_Control.Content = Header;
                e.Column.Header = Header_Control;
                // Resets sorting on each generated column. Each call walks only the columns
                // already in data_grid.Columns and puts the default descending arrow back on the
                // 涨幅 column.
                ResetHeader();
            });

            // Moves the arrow from the previously sorted header to the clicked one, then lets
            // CustomSorting choose the real order.
            data_grid.Sorting += new DataGridSortingEventHandler((sender, e) => 
            {
               if (last_column != null && last_column.Header is DataGridColumnHeader)
                {
                    string header = (last_column.Header as DataGridColumnHeader).Content.ToString();
                    header = header.Replace("↑","");
                    header = header.Replace("↓", "");
                    (last_column.Header as DataGridColumnHeader).Content = header;
                }

                last_column = e.Column;
                if (last_column.Header is DataGridColumnHeader)
                {
                    object header = (last_column.Header as DataGridColumnHeader).Content;
                    // The arrow is chosen from the column's direction before CustomSorting changes
                    // it. From the reset state, the rise column is Descending, so "↑" is added,
                    // and CustomSorting sees a new path and sorts Ascending. A second click finds
                    // Ascending, adds "↓", and CustomSorting flips the order to Descending.
                    string add_assets = "↑";
                    if (last_column.SortDirection == ListSortDirection.Ascending)
                    {
                        add_assets = "↓";
                    }
                    (last_column.Header as DataGridColumnHeader).Content = header.ToString() + add_assets;
                    // Only columns with a DataGridColumnHeader get the custom sort. Any other
                    // column falls back to the grid's built-in sorting because e.Handled stays
                    // false.
                    CustomSorting(e);
                }
                // Rows have just been reordered, so the selection is cleared instead of pointing
                // at a moved row.
                data_grid.SelectedIndex = -1;
            });

            data_grid.PreviewKeyDown += new KeyEventHandler((sender, e) => 
            {
                on_preview_key_down(sender, e);
            });

            data_grid.MouseDoubleClick += new MouseButtonEventHandler(DataGrid_MouseDoubleClick);

            // Row containers can be reused for other items, so each handler is removed before it
            // is added. This keeps exactly one MouseEnter and one MouseLeave handler per row.
            data_grid.LoadingRow += new EventHandler<DataGridRowEventArgs>((sender, e) => 
            {
                e.Row.MouseEnter -= Row_MouseEnter;
                e.Row.MouseEnter += Row_MouseEnter;
                e.Row.MouseLeave -= Row_MouseLeave;
                e.Row.MouseLeave += Row_MouseLeave;
            });

            // Records the right-clicked cell before ContextMenuOpening runs, which checks it.
            data_grid.MouseRightButtonDown += new MouseButtonEventHandler(DataGrid_MouseRightButtonDown);
        }

        /// <summary>
        /// Closes the preview when the pointer leaves a row. Entering the next row reopens it
        /// through Row_MouseEnter.
        /// </summary>
        private void Row_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (LimitGenePopup != null)
                {
                    LimitGenePopup.IsOpen = false;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Opens the preview beside the grid for the hovered row, but only when the hit-tested
        /// element sits inside a DataGridCell, so header hovers are ignored. Exceptions are
        /// swallowed, so a failed hover just shows nothing.
        /// </summary>
        private void Row_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                Point pos = e.GetPosition(data_grid);
                IInputElement element = data_grid.InputHitTest(pos);
                if (element != null)
                {
                    DataGridCell cell = Helpers.get_nearest_parent_with_type<DataGridCell>(element as DependencyObject);
                    if (cell != null)
                    {
                        DataGridRow row = sender as DataGridRow;
                        if (LimitGenePopup == null)
                        {
                            // Built once: a 220 by 140 non-focusable popup placed to the left of
                            // the grid, so keyboard focus stays in the grid. The preview widget
                            // sits inside it in a one-pixel border.
                            LimitGenePopup = new Popup { Width = 220, Height = 140 };
                            LimitGenePopup.Placement = PlacementMode.Left;
                            LimitGenePopup.Focusable = false;
                            Border popupB = new Border() { Child = LimitGene, BorderThickness = new Thickness(1) };
                            popupB.SetBorderBrushKey("Brush.Border");
                            LimitGenePopup.Child = popupB;
                        }
                        LimitGenePopup.PlacementTarget = data_grid;
                        // Closing first makes the following IsOpen = true open the popup anew even
                        // when it was already showing.
                        if (LimitGenePopup.IsOpen)
                        {
                            LimitGenePopup.IsOpen = false;
                        }
                        LimitGenePopup.IsOpen = true;
                        LimitGenePopup.StaysOpen = true;
                        // Aligns the popup with the top of the hovered row, or clamps it to the
                        // grid bottom when it would overflow. With a 400-pixel grid, a pointer at
                        // Y 300 exceeds 400 - 140 = 260, so the offset is 260. A pointer at Y 100
                        // that is 12 pixels into its row gives 88.
                        LimitGenePopup.VerticalOffset = pos.Y > data_grid.ActualHeight - LimitGenePopup.Height ? data_grid.ActualHeight - LimitGenePopup.Height : pos.Y - e.GetPosition(row).Y;
                        var dataGridRow = row.DataContext;
                        if (dataGridRow == null)
                        {
                            return;
                        }
                        // The row item type depends on the mode: TodayUpperSecurityData for the
                        // two today modes, LimitUpperSecurityData for Yestoday.
                        if (limitUpperType == LimitUpperType.TodayLimit || limitUpperType  == LimitUpperType.BreakLimit)
                        {
                            // Hovering is what assigns CurrentSecurity here, so Enter, F5 and
                            // double-click navigation open the last hovered row rather than
                            // necessarily the selected one.
                            CurrentSecurity = (dataGridRow as TodayUpperSecurityData).security;                            
                        }
                        else
                        {
                            CurrentSecurity = (dataGridRow as LimitUpperSecurityData).security;                            
                        }
                        (LimitGene as ISecuritySettable).Security = CurrentSecurity;
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Clears any view-level sort and strips arrows from every header. It then marks the column
        /// whose header contains 涨幅 as Descending with "↓" and makes it last_column, so data
        /// refreshes sort by rise percentage until the user picks another column.
        /// </summary>
        private void ResetHeader()
        {
            // The default view is null while ItemsSource is unset, hence the check before
            // clearing.
            ICollectionView view = CollectionViewSource.GetDefaultView(data_grid.ItemsSource);
            if (view != null && view.SortDescriptions != null)
            {
                view.SortDescriptions.Clear();
            }
            last_column = null;
            foreach (DataGridColumn column in data_grid.Columns)
            {
                DataGridColumnHeader header_control = column.Header as DataGridColumnHeader;
                // Assumes every column's header is a DataGridColumnHeader with content, which the
                // AutoGeneratingColumn handler guarantees for generated columns.
                string header = header_control.Content.ToString();
                header = header.Replace("↑", "");
                header = header.Replace("↓", "");
                column.SortDirection = null;
                if (header.Contains("涨幅"))
                {
                    column.SortDirection = ListSortDirection.Descending;
                    header += "↓";
                    last_column = column;
                }
                header_control.Content = header;
            }
        }

        public ICollection<Security> securities
        {
            get
            {
                return _securities;
            }
            set
            {
                _securities = value;
            }
        }

        public Security CurrentSecurity
        {
            get
            {
                return _CurrentSecurity;
            }
            set
            {
                _CurrentSecurity = value;
            }
        }

        /// <summary>
        /// 得到表格里面被选中的证券列表
        /// </summary>
        /// <returns></returns>
        private List<Security> get_selected_securities()
        {
            // Collects the security of each selected row, casting by mode. An item that cannot be
            // read throws inside the try and is skipped, so the list may be shorter than the
            // selection.
            List<Security> securities = new List<Security>();
            if (data_grid.SelectedItem == null) return securities;
            foreach (var item in data_grid.SelectedItems)
            {
                try
                {
                    var sec = limitUpperType == LimitUpperType.TodayLimit || limitUpperType == LimitUpperType.BreakLimit ? (item as TodayUpperSecurityData).security 
                                                            : (item as LimitUpperSecurityData).security;
                    securities.Add(sec);
                }
                catch
                {
                }

            }
            return securities;
        }


        /// <summary>
        /// Returns a new list holding the same securities as get_selected_securities in every case:
        /// empty when nothing is selected, one item for a single selection, all of them for
        /// several.
        /// </summary>
        private List<Security> GetSelectedSecuritiesWithMuitlSelect()
        {
            List<Security> codes = new List<Security>();
            List<Security> met = get_selected_securities();
            if (met.Count > 1)
            {
                foreach (var item in met)
                {
                    codes.Add(item);
                }
            }
            else if (met.Count == 0)
            {
                return codes;
            }
            else
            {
                Security sec = met[0];
                codes.Add(sec);
            }
            return codes;
        }

        private void InitSockBlockItems()
        {
            // Creates MaxCount empty slot items up front. The SubmenuOpened handler later fills
            // their Header and Tag with blocks, and each click adds the current selection to the
            // block stored in the Tag.
            for (int i = 0; i < BlockStockManager.current.MaxCount; i++)
            {
                MenuItem item = new MenuItem();
                StockBlockMenu.Items.Add(item);
                item.Click += new RoutedEventHandler((s, ee) =>
                {
                    BlockStockSubItem block = (s as MenuItem).Tag as BlockStockSubItem;
                    BlockStockManager.current.AddSecurityToBlock(block.id, GetSelectedSecuritiesWithMuitlSelect());
                });
            }
            // The separator is the second-to-last item and the new-block item the last.
            // SubmenuOpened finds the separator by that position.
            var sep = new Separator { Height = 1, Margin = new Thickness(0, 2, 0, 2) };
            sep.SetBackgroundKey("Brush.Border");
            StockBlockMenu.Items.Add(sep);

            var newBlock = new MenuItem { Header = "新建板块" };
            newBlock.Click += new RoutedEventHandler(NewBlock_Click);
            StockBlockMenu.Items.Add(newBlock);
        }

        /// <summary>
        /// Runs each time security is set, but returns at once after the first call, so the menu
        /// and its handlers are built only once. The add and remove handlers act on the single
        /// SelectedItem, not on a multi-selection.
        /// </summary>
        private void init_context_menu()
        {
            if (ContextMenu != null)
            {
                return;
            }
            ContextMenu = new ContextMenu();
            var menuStockAdd = new System.Windows.Controls.MenuItem();
            ContextMenu.Items.Add(menuStockAdd);
            menuStockAdd.Header = "加入自选股";
            menuStockAdd.Click += new RoutedEventHandler((sender, e) =>
            {
                if (data_grid.SelectedItem == null)
                {
                    return;
                }
                Weldalio.Core.Security select_securitiy = limitUpperType == LimitUpperType.TodayLimit || limitUpperType == LimitUpperType.BreakLimit ? (data_grid.SelectedItem as TodayUpperSecurityData).security
                                                    : (data_grid.SelectedItem as LimitUpperSecurityData).security;
                // The add item only changes the list when the personal setting under
                // function_set/myfavourte/up reads "true". It then inserts the security at
                // position 0; otherwise the click does nothing.
                if (personal_center.instance.GetValue("function_set/myfavourte/up") == "true")
                {
                    Weldalio.Sdk.DataService.Current.Provider.selfstock.insert_at(0, select_securitiy);
                    if (limitUpperType == LimitUpperType.Yestoday)
                    {
                        // Finds the row with the same security text and assigns its security
                        // again. The name column's foreground converter reads this value to choose
                        // the self-selected colour.
                        LimitUpperSecurityData securityData = limitYesTodayDatas.FirstOrDefault(q => q.security.ToString() == select_securitiy.ToString());
                        if (securityData == null)
                            return;
                        securityData.security = select_securitiy;
                    }
                    else
                    {
                        TodayUpperSecurityData securityData = limitDatas.FirstOrDefault(q => q.security.ToString() == select_securitiy.ToString());
                        if (securityData == null)
                            return;
                        securityData.security = select_securitiy;
                    }
                }
            });

            var menuStockDel = new System.Windows.Controls.MenuItem();
            ContextMenu.Items.Add(menuStockDel);
            menuStockDel.Header = "删除自选股";
            menuStockDel.Click += new RoutedEventHandler((sender, e) =>
            {
                if (data_grid.SelectedItem == null)
                {
                    return;
                }
                Weldalio.Core.Security select_securitiy = limitUpperType == LimitUpperType.TodayLimit || limitUpperType == LimitUpperType.BreakLimit ? (data_grid.SelectedItem as TodayUpperSecurityData).security
                                                    : (data_grid.SelectedItem as LimitUpperSecurityData).security;
                // Removal does not depend on the personal setting. After it, the matching row's
                // security is reassigned the same way as after an add.
                Weldalio.Sdk.DataService.Current.Provider.selfstock.removes(new Security[] { select_securitiy });
                if (limitUpperType == LimitUpperType.Yestoday)
                {
                    LimitUpperSecurityData securityData = limitYesTodayDatas.FirstOrDefault(q => q.security.ToString() == select_securitiy.ToString());
                    if (securityData == null)
                        return;
                    securityData.security = select_securitiy;
                }
                else
                {
                    TodayUpperSecurityData securityData = limitDatas.FirstOrDefault(q => q.security.ToString() == select_securitiy.ToString());
                    if (securityData == null)
                        return;
                    securityData.security = select_securitiy;
                }
            });

            //加入板块股
            ContextMenu.Items.Add(StockBlockMenu);

            StockBlockMenu.Header = "加入板块股";
            InitSockBlockItems();
            // Fills the fixed slots each time the submenu opens. If MaxCount were 5 and three
            // blocks existed, slots 0 to 2 get names and Tags and become visible, the separator
            // shows, and slots 3 and 4 collapse. With no blocks the separator is hidden too.
            StockBlockMenu.SubmenuOpened += new RoutedEventHandler((s, ei) =>
            {
                int i = 0;
                foreach (BlockStockSubItem item in BlockStockManager.current.GetBlockList())
                {
                    // Stops at MaxCount because there are only that many slot items to fill.
                    if (i >= BlockStockManager.current.MaxCount)
                        break;

                    MenuItem sender_item1 = StockBlockMenu.Items[i] as MenuItem;
                    sender_item1.Visibility = System.Windows.Visibility.Visible;
                    sender_item1.Header = item.name;
                    sender_item1.Tag = item;
                    i++;
                }
                var sep_item = StockBlockMenu.Items[StockBlockMenu.Items.Count - 2] as Separator;
                if (sep_item != null)
                {
                    if (i == 0)
                        sep_item.Visibility = System.Windows.Visibility.Collapsed;
                    else
                        sep_item.Visibility = System.Windows.Visibility.Visible;
                }
                for (; i < BlockStockManager.current.MaxCount; i++)
                {
                    (StockBlockMenu.Items[i] as MenuItem).Visibility = System.Windows.Visibility.Collapsed;

                }
            });
            // Allows the menu only after a right-click on a cell with a row selected, and clears
            // the recorded cell so the next opening needs another right-click. It then shows
            // either the add or the remove item, depending on whether the selected security is
            // already in the self-selected list.
            this.ContextMenuOpening += new ContextMenuEventHandler((s, ei) =>
            {

                if (data_grid.SelectedItem == null || DataGridCell == null)
                {
                    ContextMenu.IsOpen = false;
                    ei.Handled = true;
                    return;
                }
                else
                {
                    DataGridCell = null;
                }

                if (ContextMenu != null)
                {
                    // is click datagrid header -- move up
                    for (DependencyObject element = ei.OriginalSource as DependencyObject;
                        element != null; element = VisualTreeHelper.GetParent(element))
                    {
                        if (element is DataGridColumnHeader)
                        {
                            if ((element as DataGridColumnHeader).ContextMenu == null)
                                ei.Handled = true;
                            return;
                        }

                        if (element is DataGridRow)
                        {
                            break;
                        }
                    }

                    if (data_grid.SelectedItem == null)
                    {
                        return;
                    }

                    Weldalio.Core.Security select_securitiy = limitUpperType == LimitUpperType.TodayLimit || limitUpperType == LimitUpperType.BreakLimit ? (data_grid.SelectedItem as TodayUpperSecurityData).security
                                                    : (data_grid.SelectedItem as LimitUpperSecurityData).security;
                    if (Weldalio.Sdk.DataService.Current.Provider.selfstock.contains(select_securitiy))
                    {
                        menuStockAdd.Visibility = System.Windows.Visibility.Collapsed;
                        menuStockDel.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        menuStockAdd.Visibility = System.Windows.Visibility.Visible;
                        menuStockDel.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            });
        }

        /// <summary>
        /// Runs on the timer's thread and starts a new request chain each time it fires.
        /// </summary>
        private void _timer_elapsed(object sender, ElapsedEventArgs e)
        {
            do_request();
        }
        /// <summary>
        /// Static, so the one lock is shared by all instances of this widget. Every rebuild and
        /// push update of the row collections runs inside it.
        /// </summary>
        private static readonly object lockhelper = new object();

        /// <summary>
        /// Replaces the built-in sort. Clicking the column sorted last flips its direction; any
        /// other column starts at Ascending. For example, a first click on fcb sorts ascending, a
        /// second descending, and then a click on ztTime sorts ascending again. The view's
        /// SortDescriptions are cleared so only the collection order matters.
        /// </summary>
        private void CustomSorting(DataGridSortingEventArgs e)
        {
            e.Handled = true;
            if (e.Column.SortMemberPath == lastSortMemberPath)
            {
                if (lastSortDirection == ListSortDirection.Descending)
                    e.Column.SortDirection = ListSortDirection.Ascending;
                else
                    e.Column.SortDirection = ListSortDirection.Descending;
            }
            else
            {
                e.Column.SortDirection = ListSortDirection.Ascending;
            }
            lastSortDirection = (ListSortDirection)e.Column.SortDirection;
            lastSortMemberPath = e.Column.SortMemberPath;

            CollectionViewSource.GetDefaultView(data_grid.ItemsSource).SortDescriptions.Clear();

            if (limitUpperType == LimitUpperType.TodayLimit || limitUpperType == LimitUpperType.BreakLimit)
            {
                UpdateBySorting(lastSortMemberPath, lastSortDirection);
            }
            else if (limitUpperType == LimitUpperType.Yestoday)
            {
                UpdateBySortingByYestoday(lastSortMemberPath, lastSortDirection);
            }
        }
        /// <summary>
        /// Reorders limitDatas by the given property, which is read by reflection. Rows with a
        /// missing value always go last, ordered by name, whichever direction is chosen.
        /// </summary>
        private void UpdateBySorting(string path, ListSortDirection direction)
        {
            // These four properties sort as numbers. A value counts as missing when its text is
            // blank or "--", or when the property cannot be found.
            if (path.Equals("fcb") || path.Equals("flb")
                || path.Equals("last_price") || path.Equals("rise_percentage"))
            {
                List<TodayUpperSecurityData> sortList = new List<TodayUpperSecurityData>(limitDatas);
                IEnumerable<TodayUpperSecurityData> nullText = sortList.Where(it =>
                {
                    string text = it.GetType().GetProperty(path)?.GetValue(it, null)?.ToString();
                    return string.IsNullOrWhiteSpace(text) || text == "--";
                });
                IEnumerable<TodayUpperSecurityData> notNullText = sortList.Where(it =>
                {
                    string text = it.GetType().GetProperty(path)?.GetValue(it, null)?.ToString();
                    return !string.IsNullOrWhiteSpace(text) && text != "--" && Convert.ToDouble(text) > double.MinValue;
                });
                List<TodayUpperSecurityData> newData = null;
                if (direction == ListSortDirection.Ascending)
                {
                    List<TodayUpperSecurityData> asc_list = notNullText.OrderBy(it =>
                    {
                        string text = it.GetType().GetProperty(path)?.GetValue(it, null)?.ToString();
                        if (string.IsNullOrWhiteSpace(text))
                            return double.NaN;
                        return Convert.ToDouble(text);
                    }).ToList();
                    List<TodayUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = asc_list.Concat(null_data).ToList();
                }
                else
                {
                    List<TodayUpperSecurityData> dec_list = notNullText.OrderByDescending(it =>
                    {
                        string text = it.GetType().GetProperty(path)?.GetValue(it, null)?.ToString();
                        if (string.IsNullOrWhiteSpace(text))
                            return double.NaN;
                        return Convert.ToDouble(text);
                    }).ToList();
                    List<TodayUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = dec_list.Concat(null_data).ToList();
                }
                // Clears and re-adds so the grid keeps the same collection instance. Each Add
                // raises a collection change that the grid follows.
                limitDatas.Clear();
                foreach (var item in newData)
                {
                    limitDatas.Add(item);
                }
                return;
            }
            else
            {
                // Any other property is compared by its text, so numeric text of different lengths
                // orders by characters: "10" comes before "9". Only "--" counts as missing here.
                List<TodayUpperSecurityData> sortList = new List<TodayUpperSecurityData>(limitDatas);
                IEnumerable<TodayUpperSecurityData> nullText = sortList.Where(it => it.GetType().GetProperty(path)?.GetValue(it, null)?.ToString() == "--");
                IEnumerable<TodayUpperSecurityData> notNullText = sortList.Where(it => it.GetType().GetProperty(path)?.GetValue(it, null)?.ToString() != "--");
                List<TodayUpperSecurityData> newData = null;
                if (direction == ListSortDirection.Ascending)
                {
                    List<TodayUpperSecurityData> asc_list = notNullText.OrderBy(it => it.GetType()?.GetProperty(path)?.GetValue(it, null)?.ToString()).ToList();
                    List<TodayUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = asc_list.Concat(null_data).ToList();
                }
                else
                {
                    List<TodayUpperSecurityData> decs_list = notNullText.OrderByDescending(it => it.GetType()?.GetProperty(path)?.GetValue(it, null)?.ToString()).ToList();
                    List<TodayUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = decs_list.Concat(null_data).ToList();
                }
                limitDatas.Clear();
                foreach (var item in newData)
                {
                    limitDatas.Add(item);
                }
            }
        }

        /// <summary>
        /// Same ordering rules as UpdateBySorting, applied to limitYesTodayDatas. Only "--" counts
        /// as missing, even for the numeric columns, and the property lookups have no null checks,
        /// so an unknown path or a null value throws.
        /// </summary>
        private void UpdateBySortingByYestoday(string path, ListSortDirection direction)
        {
            if (path.Equals("fcb") || path.Equals("flb")
                || path.Equals("last_price") || path.Equals("rise_percentage"))
            {
                List<LimitUpperSecurityData> sortList = new List<LimitUpperSecurityData>(limitYesTodayDatas);
                IEnumerable<LimitUpperSecurityData> nullText = sortList.Where(it => it.GetType().GetProperty(path).GetValue(it, null).ToString() == "--");
                IEnumerable<LimitUpperSecurityData> notNullText = sortList.Where(it => it.GetType().GetProperty(path).GetValue(it, null).ToString() != "--" &&
                                                                                    Convert.ToDouble(it.GetType().GetProperty(path).GetValue(it, null).ToString()) > double.MinValue);
                List<LimitUpperSecurityData> newData = null;
                if (direction == ListSortDirection.Ascending)
                {
                    List<LimitUpperSecurityData> asc_list = notNullText.OrderBy(it => Convert.ToDouble(it.GetType().GetProperty(path).GetValue(it, null).ToString())).ToList();
                    List<LimitUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = asc_list.Concat(null_data).ToList();
                }
                else
                {
                    List<LimitUpperSecurityData> dec_list = notNullText.OrderByDescending(it => Convert.ToDouble(it.GetType().GetProperty(path).GetValue(it, null).ToString())).ToList();
                    List<LimitUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = dec_list.Concat(null_data).ToList();
                }
                limitYesTodayDatas.Clear();
                foreach (var item in newData)
                {
                    limitYesTodayDatas.Add(item);
                }
            }
            else
            {
                List<LimitUpperSecurityData> sortList = new List<LimitUpperSecurityData>(limitYesTodayDatas);
                IEnumerable<LimitUpperSecurityData> nullText = sortList.Where(it => it.GetType().GetProperty(path).GetValue(it, null).ToString() == "--");
                IEnumerable<LimitUpperSecurityData> notNullText = sortList.Where(it => it.GetType().GetProperty(path).GetValue(it, null).ToString() != "--");
                List<LimitUpperSecurityData> newData = null;
                if (direction == ListSortDirection.Ascending)
                {
                    List<LimitUpperSecurityData> asc_list = notNullText.OrderBy(it => it.GetType().GetProperty(path).GetValue(it, null).ToString()).ToList();
                    List<LimitUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = asc_list.Concat(null_data).ToList();
                }
                else
                {
                    List<LimitUpperSecurityData> decs_list = notNullText.OrderByDescending(it => it.GetType().GetProperty(path).GetValue(it, null).ToString()).ToList();
                    List<LimitUpperSecurityData> null_data = nullText.OrderBy(it => it.name).ThenBy(it => it.name).ToList();
                    newData = decs_list.Concat(null_data).ToList();
                }
                limitYesTodayDatas.Clear();
                foreach (var item in newData)
                {
                    limitYesTodayDatas.Add(item);
                }
            }
        }
        /// <summary>
        /// Setting Security through the interface forwards to the security property, so it also
        /// builds the menu and sends a request.
        /// </summary>
        Weldalio.Core.Security Weldalio.Sdk.ModuleModel.ISecuritySettable.Security { get => security; set => security = value; }
        /// <summary>
        /// Setting this sends a request immediately through do_request, even while the data feed
        /// and timer are stopped.
        /// </summary>
        public Security security
        {
            get
            {
                return _security;
            }
            set
            {
                _security = value;
                init_context_menu();
                do_request();
            }
        }

        /// <summary>
        /// Stores the mode before swapping ItemsSource. Column generation, triggered by the swap,
        /// reads the mode for tooltips and hidden columns. Changing the mode does not request data
        /// by itself.
        /// </summary>
        public LimitUpperType limitUpperType
        {
            get
            {
                return _limitUpperType;
            }
            set
            {
                _limitUpperType = value;
                if (_limitUpperType == LimitUpperType.Yestoday)
                {
                    data_grid.ItemsSource = limitYesTodayDatas;
                }
                else
                {
                    data_grid.ItemsSource = limitDatas;
                }
            }
        }


        public override WidgetLayout CreateDefaultLayout()
        {
            return new WidgetLayout()
            {
                Content = data_grid,
            };
        }

        /// <summary>
        /// Market changes are ignored; data follows only the security and the mode.
        /// </summary>
        public override void MarketChanged(string market)
        {
           
        }

        /// <summary>
        /// Restarts the feed: stops any running one, then starts the timer and an immediate
        /// request, but only if the security is usable and the widget is visible. When it is
        /// invisible, the feed stays stopped.
        /// </summary>
        public override void StartDataFeed()
        {
            if (_security.IsBad)
                return;

            try
            {
                StopDataFeed();

                if (!IsVisible)
                    return;

                _timer.Start();
                // Kept so StopDataFeed can cancel it. In Yestoday mode do_request returns
                // reqYesToday rather than the request it just sent.
                brief_requestor = do_request();
            }
            catch (Exception)
            {
            }
        }
        public GenericSubscriptor brief_subscriptor;
        public Weldalio.Sdk.Requestor brief_requestor;
        public LimitUpperType _limitUpperType;

        /// <summary>
        /// Rebuilds the Yestoday rows from the parsed HTTP list, taking price and rise from the
        /// realtime reply entry whose Code equals each key. If a key has no entry, the default pair
        /// has a null Value, indexing it throws, and the catch leaves the rows filled only up to
        /// that point.
        /// </summary>
        private void UpdateMoneyData(LimitUpperSecurity data, RealtimeReplyData realTimeReplyData, List<Security> securities)
        {
            try
            {
                lock (lockhelper)
                {
                    limitYesTodayDatas.Clear();
                    foreach (var item in data.data)
                    {
                        LimitUpperSecurityData sec = item.Value;
                        KeyValuePair<Security, Dictionary<Field,FieldValue>> value = realTimeReplyData.data.FirstOrDefault(q=>q.Key.Code.Equals(new Code(item.Key)));
                        sec.last_price = value.Value[QuoteField.latest].ToString();

                        sec.rise_percentage = value.Value[QuoteField.rise_percentage].ToString();
                        // Rounds to two decimals by formatting and parsing back: 3.14159 gives
                        // "3.14", which gives 3.14.
                        sec.flb = Convert.ToDouble(sec.flb.ToString("F2"));
                        sec.fcb = Convert.ToDouble(sec.fcb.ToString("F2"));
                        // Resolves the row's security by matching the key against the code text of
                        // each security in the search reply. The result is null when none matches.
                        sec.security = securities.FirstOrDefault(q => q.Code.ToString().Equals(item.Key));

                        limitYesTodayDatas.Add(sec);
                    }
                    //调整一个顺序，因为涨幅这一栏一直存在
                    if (last_column == null || (last_column.Header as DataGridColumnHeader).Content.ToString().Contains("涨幅"))
                    {
                        UpdateBySortingByYestoday("rise_percentage", lastSortDirection);
                    }
                    else
                    {
                        UpdateBySortingByYestoday(last_column.SortMemberPath, lastSortDirection);
                    }

                    // Rows have been replaced, so an open preview and the grid's context menu are
                    // closed.
                    if (LimitGenePopup != null)
                        LimitGenePopup.IsOpen = false;
                    data_grid.ContextMenu.IsOpen = false;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Applies one push to the Yestoday rows. Only the first entry of the push is used, and the
        /// row is found by comparing its security's text with the pushed full_code value. A missing
        /// row throws and is swallowed.
        /// </summary>
        private void UpdatePushMoneyData(LimitUpperSecurity data, GenericSubscribePushData realTimeReplyData, List<Security> securities)
        {
            try
            {
                lock (lockhelper)
                {
                    FieldValue tempCodedata = realTimeReplyData.data.FirstOrDefault()[QuoteField.full_code];
                    LimitUpperSecurityData value = limitYesTodayDatas.FirstOrDefault(q=>q.security.ToString() == tempCodedata.value.ToString());

                    value.last_price = realTimeReplyData.data.FirstOrDefault()[QuoteField.latest].ToString();
                    value.rise_percentage = realTimeReplyData.data.FirstOrDefault()[QuoteField.rise_percentage].ToString();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Today and BreakLimit counterpart of UpdateMoneyData. It fills limitDatas the same way,
        /// and item.Value is the same object as sec. Afterwards it also collapses the grid's
        /// context menu as well as closing it.
        /// </summary>
        private void UpdateTodayLimitData(TodayLimitSecurity data, RealtimeReplyData realTimeReplyData, List<Security> securities)
        {
            try
            {
                lock (lockhelper)
                {
                    limitDatas.Clear();
                    foreach (var item in data.data)
                    {
                        TodayUpperSecurityData sec = item.Value;
                        KeyValuePair<Security, Dictionary<Field, FieldValue>> value = realTimeReplyData.data.FirstOrDefault(q => q.Key.Code.Equals(new Code(item.Key)));
                        sec.last_price = value.Value[QuoteField.latest].ToString();

                        sec.rise_percentage = value.Value[QuoteField.rise_percentage].ToString();
                        sec.flb = Convert.ToDouble(sec.flb.ToString("F2"));
                        sec.fcb = Convert.ToDouble(sec.fcb.ToString("F2"));
                        sec.security = securities.FirstOrDefault(q => q.Code.ToString().Equals(item.Key));
                        limitDatas.Add(item.Value);
                    }

                    //调整一个顺序，因为涨幅这一栏一直存在
                    if (last_column == null || (last_column.Header as DataGridColumnHeader).Content.ToString().Contains("涨幅"))
                    {
                        UpdateBySorting("rise_percentage", lastSortDirection);
                    }
                    else
                    {
                        UpdateBySorting(last_column.SortMemberPath, lastSortDirection);
                    }

                    if (LimitGenePopup != null)
                        LimitGenePopup.IsOpen = false;
                    data_grid.ContextMenu.Visibility = System.Windows.Visibility.Collapsed;
                    data_grid.ContextMenu.IsOpen = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Today counterpart of UpdatePushMoneyData, with the same first-entry-only matching by
        /// full_code text.
        /// </summary>
        private void UpdatePushTodayLimitData(TodayLimitSecurity data, GenericSubscribePushData realTimeReplyData, List<Security> securities)
        {
            try
            {
                lock (lockhelper)
                {
                    FieldValue tempCodedata = realTimeReplyData.data.FirstOrDefault()[QuoteField.full_code];
                    TodayUpperSecurityData value = limitDatas.FirstOrDefault(q => q.security.ToString() == tempCodedata.value.ToString());

                    value.last_price = realTimeReplyData.data.FirstOrDefault()[QuoteField.latest].ToString();
                    value.rise_percentage = realTimeReplyData.data.FirstOrDefault()[QuoteField.rise_percentage].ToString();
                }
            }
            catch (Exception)
            {

            }
        }

        public void on_preview_key_down(object sender, KeyEventArgs e)
        {
            var width = manager.portview_size;
            // Left and Right scroll the grid by about one column and mark the key handled, so the
            // grid does not run its own key handling for them.
            if (e.Key == Key.Left)
            {
                scroll_data_grid_to_left();
                e.Handled = true;
            }
            else if (e.Key == Key.Right)
            {
                scroll_data_grid_to_rigth();
                e.Handled = true;
            }
            else if (e.Key == Key.F5 || e.Key == Key.Return)
            {
                go_to_quotation_page();
            }
        }

        public void RefreshDataGrid()
        {
        }

        /// <summary>
        /// Mouse-driven navigation. Clicks whose hit element sits inside a ScrollBar are ignored,
        /// so double-clicking a scroll bar inside a cell does not navigate.
        /// </summary>
        public void go_to_quotation_page(object o, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(data_grid);
            IInputElement element = data_grid.InputHitTest(pos);
            if (element != null && element is DependencyObject)
            {
                ScrollBar scroll_temp = Helpers.get_nearest_parent_with_type<ScrollBar>(element as DependencyObject);
                if (scroll_temp != null)
                    return;
                go_to_quotation_page();
            }
        }

        //跳转
        public void go_to_quotation_page()
        {
            if (!CurrentSecurity.IsBad)
                request_go_to_quotation_page();
        }
        public void request_go_to_quotation_page()
        {
            // Passes every row's security, in the current sorted order, so the quotation page can
            // step through the same list.
            var codes = GetAllSecurities();
            handle_go_to_quotation_page(Blocks.industry_type, codes);
        }

        /// <summary>
        /// Reads the collection for the current mode. Because sorting reorders the collection
        /// itself, the result follows the on-screen order.
        /// </summary>
        public List<Security> GetAllSecurities()
        {
            List<Security> codes = new List<Security>();
            if(limitUpperType == LimitUpperType.TodayLimit || limitUpperType == LimitUpperType.BreakLimit)
            {
                foreach(var item in limitDatas)
                {
                    codes.Add(item.security);
                }
            }
            else
            {
                foreach(var item in limitYesTodayDatas)
                {
                    codes.Add(item.security);
                }
            }
            return codes;
        }

        /// <summary>
        /// Sends the page the full list, the position of CurrentSecurity in it, the sort order and,
        /// where a mapping exists, the sort field. If CurrentSecurity is not in the list, IndexOf
        /// gives -1 and nothing happens. The page is switched first, then the keyboard command runs
        /// against the parent window with these arguments.
        /// </summary>
        public void handle_go_to_quotation_page(Block OnBlock, List<Security> codes)
        {
            int current_index = codes.IndexOf(CurrentSecurity);

            if (codes != null && current_index < codes.Count && current_index >= 0)
            {
                KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();
                args.new_security = codes[current_index];
                args.block = Blocks.industry_type;
                args.index = current_index;
                // Descending maps to desc; anything else, including the initial Ascending case,
                // maps to asce.
                args.order = lastSortDirection == ListSortDirection.Descending ? sort_order.desc : sort_order.asce;
                // Skipped when the user last sorted by flb. Otherwise the field is looked up by
                // last_column's path. A path with no entry, such as lxztDays or scztTime in
                // Yestoday mode, leaves sort_id unset.
                if (lastSortMemberPath != "flb")
                {
                    if (limitUpperType == LimitUpperType.Yestoday)
                    {
                        Field field = null;
                        if (last_column != null)
                            if (fieldYestodayMap.TryGetValue(last_column.SortMemberPath, out field))
                                args.sort_id = field;
                    }
                    else
                    {

                        Field field = null;
                        if (last_column != null)
                            if (fieldTodayMap.TryGetValue(last_column.SortMemberPath, out field))
                                args.sort_id = field;
                    }
                }
                args.link_security = _security;
                args.from_type = where_from_type.limit_up_gird;
                args.source = this;

                args.total_count = codes.Count();
                // OnBlock replaces the block value assigned a few lines earlier, so the argument
                // decides which block is sent.
                args.block = OnBlock;
                args.securities = codes;

                ModuleHost.Current.Product.MainWidget.GotoPage(PageNames.QuotationPage, null);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, ParentWindow);

            }
        }


        /// <summary>
        /// Maps grid property names to the quote fields the quotation page can sort on in the two
        /// today modes. Several fields are built from their UI label text. flb has no entry.
        /// </summary>
        private Dictionary<string, Field> fieldTodayMap = new Dictionary<string, Field>()
        {
            {"name", QuoteField.security_name },
            {"rise_percentage",QuoteField.rise_percentage },
            {"last_price" ,QuoteField.latest },
            {"scztTime", IwencaiField.from_ui_text("首次涨停时间") },
            {"ztTime", IwencaiField.from_ui_text("最终涨停时间") },
            {"fcb", IwencaiField.from_ui_text("封成比") },
            {"ztReason", IwencaiField.from_ui_text("涨停原因类别") }
        };

        /// <summary>
        /// Yestoday-mode counterpart. It uses the yesterday fields and has no entry for scztTime or
        /// flb.
        /// </summary>
        private Dictionary<string, Field> fieldYestodayMap = new Dictionary<string, Field>()
        {
            {"name", QuoteField.security_name },
            {"rise_percentage",QuoteField.rise_percentage },
            {"last_price" ,QuoteField.latest },
            {"ztTime", IwencaiField.from_ui_text("昨日涨停时间") },
            {"ztReason", IwencaiField.from_ui_text("昨日涨停板原因") },
            {"fcb", IwencaiField.from_ui_text("昨日封成比") }
        };

        /// <summary>
        /// Scrolls right so the next column past the right edge comes into view. Frozen column
        /// widths seed tw, and scroll_value is the content position of the right edge. For example,
        /// with no frozen columns, widths 70, 70, 70, 94, a 200-pixel grid and offset 0: totals 70
        /// and 140 fit, 210 does not, so sc is 2 and column 3 is scrolled into view. Nothing
        /// happens without a selected row.
        /// </summary>
        private void scroll_data_grid_to_rigth()
        {
            ScrollBar scroll_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
            if (scroll_bar.Value == scroll_bar.Maximum)//已经在最右边了
                return;
            double tw = 0;
            int brk = 0;
            tw = 0;
            int sc = 0;
            double scroll_value;
            int last_position;
            for (int i = 0; i < data_grid.FrozenColumnCount; i++)
            {
                DataGridColumn col = _column_disply_index[i];
                tw = tw + col.ActualWidth;
            }
            // If the frozen columns alone fill the grid, there is nothing to scroll.
            if (tw >= data_grid.ActualWidth)  //全部锁定
                return;
            scroll_value = data_grid.ActualWidth + scroll_bar.Value + 0;
            for (int i = (data_grid.FrozenColumnCount + brk); i < _column_disply_index.Count; i++)
            {
                DataGridColumn col = _column_disply_index[i];
                tw = tw + col.ActualWidth;
                if (Math.Round(tw, 0) > Math.Round(scroll_value, 0))
                    break;
                else
                    sc++;
            }
            last_position = data_grid.FrozenColumnCount + sc + brk;
            if (data_grid.SelectedItem == null)
            {
                return;
            }
            // Clamps to the last column when the computed target would run past the end of the
            // map.
            if (last_position < _column_disply_index.Count - 1)
            {
                DataGridColumn temp = _column_disply_index[last_position + 1];
                data_grid.ScrollIntoView(data_grid.SelectedItem, temp);
            }
            else
            {
                DataGridColumn temp = _column_disply_index[_column_disply_index.Count - 1];
                data_grid.ScrollIntoView(data_grid.SelectedItem, temp);
            }
        }

        /// <summary>
        /// Scrolls left to the column that the current horizontal offset falls inside, bringing its
        /// left edge into view. With no frozen columns, widths 70, 70, 70 and offset 100, the first
        /// column covers 0 to 70 and does not match, the second covers 70 to 140 and does, so sc is
        /// 2 and column 1 is shown. Any exception from the scroll is swallowed.
        /// </summary>
        private void scroll_data_grid_to_left()
        {
            ScrollBar scroll_bar = GetScrollbar(data_grid, "PART_HorizontalScrollBar");
            double old_scroll_value = scroll_bar.Value;
            if (old_scroll_value == 0)  //已经在最左边了
                return;
            int sc = 0;
            double tw = 0;
            for (int i = data_grid.FrozenColumnCount; i < _column_disply_index.Count; i++)
            {
                DataGridColumn col = _column_disply_index[i];
                sc++;
                if (tw <= old_scroll_value && old_scroll_value <= tw + col.ActualWidth)
                {
                    break;//数据列从左达到sc  当前值前是一整个数据
                }
                tw += col.ActualWidth;
            }
            try
            {
                // With no frozen columns, sc - 1 equals the index of the column containing the
                // offset; frozen columns shift that relationship.
                DataGridColumn temp = _column_disply_index[sc - 1];
                data_grid.ScrollIntoView(data_grid.SelectedItem, temp);
            }
            catch (Exception)
            {
            	
            }
        }

        /// <summary>
        /// Binds scroll_bar to manager: visibility, two-way value, viewport size and maximum all
        /// come from its properties.
        /// </summary>
        private void init_bar()
        {
            scroll_bar.DataContext = manager;
            scroll_bar.Orientation = Orientation.Vertical;
            scroll_bar.SmallChange = 1;
            scroll_bar.SetBinding(Border.VisibilityProperty, new Binding("m_visible"));
            scroll_bar.SetBinding(ScrollBar.ValueProperty, new Binding("scroll_value") { Mode = BindingMode.TwoWay });
            scroll_bar.SetBinding(ScrollBar.ViewportSizeProperty, new Binding("portview_size"));
            scroll_bar.SetBinding(ScrollBar.MaximumProperty, new Binding("max_value"));
        }

        /// <summary>
        /// Looks inside data_grid: it calls DataGrid's non-public GetTemplateChild through
        /// reflection to get the template part named DG_ScrollViewer, then finds the named bar in
        /// that scroll viewer's template. The result is stored in scroll_bar, so if the lookup
        /// fails the previous bar is returned.
        /// </summary>
        private ScrollBar GetScrollbar(DependencyObject dep, string name)
        {
            MethodInfo mi = typeof(DataGrid).GetMethod("GetTemplateChild", BindingFlags.NonPublic | BindingFlags.Instance);
            ScrollViewer view = mi.Invoke(this.data_grid, new object[] { "DG_ScrollViewer" }) as ScrollViewer;
            if (view != null)
            {
                scroll_bar = (view.Template.FindName(name, view) as ScrollBar);
            }
            return scroll_bar;
        }

        /// <summary>
        /// Stops the timer and cancels the stored requestor and subscriptor, clearing both so a
        /// later stop does not cancel them again.
        /// </summary>
        public override void StopDataFeed()
        {
            _timer.Stop();
            if(brief_requestor != null)
            {
                brief_requestor.Cancel();
                brief_requestor = null;
            }
            if(brief_subscriptor != null)
            {
                brief_subscriptor.Cancel();
                brief_subscriptor = null;
            }
        }

        /// <summary>
        /// Returns the code keys of the parsed list in dictionary order, or an empty list when the
        /// JSON had no data object.
        /// </summary>
        private List<string> GetCodeListByYestodayData(LimitUpperSecurity dataSource)
        {
            List<string> codes = new List<string>();
            if (dataSource.data == null)
            {
                return codes;
            }
            foreach(KeyValuePair<string, LimitUpperSecurityData> item in dataSource.data)
            {
                codes.Add(item.Key);
            }
            return codes;
        }
        private List<string> GetCodeListByTodayData(TodayLimitSecurity dataSource)
        {
            List<string> codes = new List<string>();
            if (dataSource.data == null)
            {
                return codes;
            }
            foreach (KeyValuePair<string, TodayUpperSecurityData> item in dataSource.data)
            {
                codes.Add(item.Key);
            }
            return codes;
        }


        /// <summary>
        /// 昨日
        /// </summary>
        private void Handle_YestodayLimitUpper_yestoday_securities_complation_real_time(Weldalio.Sdk.Requestor reqrice, Weldalio.Sdk.ReplyData datarice)
        {
            try
            {
                var reqrice_args = reqrice.request_args as Weldalio.Sdk.Quotes.RealtimeRequestArgs;
                var tuple_temp = reqrice_args.user_data as Tuple<LimitUpperSecurity, Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData>;
                reqrice_args.user_data = null;
                //得到的datarice
                UpdateMoneyData(tuple_temp.Item1, datarice as Weldalio.Sdk.Quotes.RealtimeReplyData, tuple_temp.Item2.securities);
                GC_Timer_Instance.GetInstance().AddNewRequest(reqrice);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Takes the parsed list from user_data and uses the resolved securities for two things: a
        /// one-off realtime request for rise percentage and latest price, and a subscription for
        /// later pushes of the same fields. Both carry the same tuple, so their handlers can reach
        /// the list and the securities.
        /// </summary>
        private void Handle_YestodayLimitUpper_yestoday_securities_complation(Weldalio.Sdk.Requestor RequestorYestoday, Weldalio.Sdk.ReplyData DataYesToday)
        {
            try
            {
                var args = RequestorYestoday.request_args as Weldalio.Sdk.Quotes.SearchLikeSecurityRequestArgs;
                var tuple_temp = args.user_data as LimitUpperSecurity;
                args.user_data = null;
                var reply_temp = DataYesToday as Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;

                //注册请求
                var reqprice_args = new Weldalio.Sdk.Quotes.RealtimeRequestArgs(reply_temp.securities, new List<Weldalio.Core.QuoteField> { Weldalio.Core.QuoteField.rise_percentage, Weldalio.Core.QuoteField.latest })
                {
                    user_data = new Tuple<LimitUpperSecurity, Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData>(tuple_temp, reply_temp)
                };
                var reqprice = Weldalio.Sdk.DataService.Current.Provider.SendRequest(reqprice_args);
                reqprice.DoneUI(Handle_YestodayLimitUpper_yestoday_securities_complation_real_time);

                //注册订阅
                var args_sub = new Weldalio.Sdk.Quotes.GenericSubscriptionArgs("LimitUpperGridModule.do_sub_subscribe", reply_temp.securities, new List<Weldalio.Core.QuoteField> { Weldalio.Core.QuoteField.rise_percentage, Weldalio.Core.QuoteField.latest })
                {
                    user_data = new Tuple<LimitUpperSecurity, Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData>(tuple_temp, reply_temp)
                };
                brief_subscriptor = Weldalio.Sdk.DataService.Current.Provider.SendSubscription(args_sub) as Weldalio.Sdk.Quotes.GenericSubscriptor;
                brief_subscriptor.SetPushHandlerByUiThread(Handle_YestodayLimitUpper_yestoday_securities_complation_push);
                GC_Timer_Instance.GetInstance().AddNewRequest(RequestorYestoday);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Applies a push to the Yestoday rows. Unlike the request handlers, it keeps user_data,
        /// since the subscription delivers repeatedly.
        /// </summary>
        private void Handle_YestodayLimitUpper_yestoday_securities_complation_push(Weldalio.Sdk.Subscriptor reqrice, Weldalio.Sdk.PushData datarice)
        {
            var sub_args = reqrice.subscribe_args as Weldalio.Sdk.Quotes.GenericSubscriptionArgs;
            if (sub_args.user_data != null)
            {
                var tuple_temp = sub_args.user_data as Tuple<LimitUpperSecurity, Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData>;
                //得到的datarice
                UpdatePushMoneyData(tuple_temp.Item1, datarice as Weldalio.Sdk.Quotes.GenericSubscribePushData, tuple_temp.Item2.securities);
            }
        }


        /// <summary>
        /// Parses the dated JSON reply into LimitUpperSecurity. A null data object ends the chain.
        /// Otherwise a search request is sent for its code keys, with the parsed list carried in
        /// user_data.
        /// </summary>
        private void Handle_YestodayLimitUpper_yestoday(Weldalio.Sdk.Requestor req, Weldalio.Sdk.ReplyData dataYesToday)
        {
            try
            {
                string jsonStr = (dataYesToday as Weldalio.Sdk.Quotes.http_ReplyData).data.ToString();
                var deserialized = JsonConvert.DeserializeObject<LimitUpperSecurity>(jsonStr);
                if (deserialized.data == null)
                {
                    Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(req);
                    return;
                }
                var args = new Weldalio.Sdk.Quotes.SearchLikeSecurityRequestArgs(GetCodeListByYestodayData(deserialized)) { user_data = deserialized };
                var req_sim = Weldalio.Sdk.DataService.Current.Provider.SendRequest(args);
                req_sim.DoneUI(Handle_YestodayLimitUpper_yestoday_securities_complation);
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// First step of the Yestoday request: reads daily candle dates for the security. It
        /// normally takes the last candle's date, but when that equals the current trade date it
        /// takes the first candle's date instead, then asks the HTTP endpoint for the list on that
        /// date. An empty or missing reply ends the chain.
        /// </summary>
        private void Handle_YestodayLimitUpper(Weldalio.Sdk.Requestor req, Weldalio.Sdk.ReplyData data)
        {
            try
            {
                if (data == null || (data as Weldalio.Sdk.Quotes.CandleReplyData).data.Count == 0)
                {
                    GC_Timer_Instance.GetInstance().AddNewRequest(req);
                    return;
                }

                string tempTime = (data as Weldalio.Sdk.Quotes.CandleReplyData).data[(data as Weldalio.Sdk.Quotes.CandleReplyData).data.Count - 1][QuoteField.date_time].ToString();
                //当前交易日数据传过来之后，显示昨日涨停板，应该显示前一天
                string tradeDate = time_zone_market_info_service.instance.GetTradeDate(_security);
                if (tempTime == tradeDate)
                {
                    tempTime = (data as Weldalio.Sdk.Quotes.CandleReplyData).data[0][QuoteField.date_time].ToString();
                }
                var args = new Weldalio.Sdk.Quotes.http_RequestArgs(string.Format("http://quotestats.example/app.php?appname=zrzt&date={0}", tempTime));
                reqYesToday = Weldalio.Sdk.DataService.Current.Provider.SendRequest(args);
                reqYesToday.DoneUI(Handle_YestodayLimitUpper_yestoday);
                Weldalio.Sdk.GC_Timer_Instance.GetInstance().AddNewRequest(req);
            }
            catch (Exception)
            {

            }
        }


        #region 今日涨停板数据

        /// <summary>
        /// Today counterpart of the Yestoday realtime handler: unpacks the tuple, clears user_data,
        /// rebuilds limitDatas and hands the requestor to GC_Timer_Instance.
        /// </summary>
        private void handle_TodayLimitUpper_securities_complation_realtime(Requestor reqrice, ReplyData datarice)
        {
            var reqrice_args = reqrice.request_args as Weldalio.Sdk.Quotes.RealtimeRequestArgs;
            var tuple_temp = reqrice_args.user_data as Tuple<TodayLimitSecurity, Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData>;
            reqrice_args.user_data = null;
            //得到的datarice
            UpdateTodayLimitData(tuple_temp.Item1, datarice as Weldalio.Sdk.Quotes.RealtimeReplyData, tuple_temp.Item2.securities);
            GC_Timer_Instance.GetInstance().AddNewRequest(reqrice);
        }

        /// <summary>
        /// Expects the subscription's user_data to be a RealtimeRequestArgs whose own user_data
        /// holds the tuple. Rows are updated only when both are present.
        /// </summary>
        private void handle_TodayLimitUpper_securities_complation_push(Subscriptor reqprice, PushData datarice)
        {
            var subscribe_args = reqprice.subscribe_args as Weldalio.Sdk.Quotes.GenericSubscriptionArgs;
            if(subscribe_args.user_data != null)
            {
                var realtime_args = subscribe_args.user_data as Weldalio.Sdk.Quotes.RealtimeRequestArgs;
                if (realtime_args != null && realtime_args.user_data != null)
                {
                    var tuple_temp = realtime_args.user_data as Tuple<TodayLimitSecurity, Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData>;
                    if (tuple_temp != null)
                    {
                        //得到的datarice
                        UpdatePushTodayLimitData(tuple_temp.Item1, datarice as Weldalio.Sdk.Quotes.GenericSubscribePushData, realtime_args.securities as List<Security>);
                    }
                }
            }
           
        }

        /// <summary>
        /// Today counterpart of the Yestoday search completion: sends the realtime request carrying
        /// the tuple, then opens a subscription whose user_data is a fresh RealtimeRequestArgs for
        /// the same securities and fields.
        /// </summary>
        private void handle_TodayLimitUpper_securities_complation(Requestor RequestorToday, ReplyData DataToday)
        {
            var args = RequestorToday.request_args as Weldalio.Sdk.Quotes.SearchLikeSecurityRequestArgs;
            var tuple_temp = args.user_data as TodayLimitSecurity;
            args.user_data = null;
            var reply_temp = DataToday as Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData;

            //注册请求
            var reqprice_args = new Weldalio.Sdk.Quotes.RealtimeRequestArgs(reply_temp.securities, new List<QuoteField> { QuoteField.rise_percentage, QuoteField.latest })
            {
                user_data = new Tuple<TodayLimitSecurity, Weldalio.Sdk.Quotes.SearchLikeSecurityReplyData>(tuple_temp, reply_temp)
            };
            var reqprice = Weldalio.Sdk.DataService.Current.Provider.SendRequest(reqprice_args);
            reqprice.DoneUI(handle_TodayLimitUpper_securities_complation_realtime);


            //注册订阅
            var args_sub = new Weldalio.Sdk.Quotes.GenericSubscriptionArgs("LimitUpperGridModule.do_sub_subscribe", reply_temp.securities, new List<Weldalio.Core.QuoteField> { Weldalio.Core.QuoteField.rise_percentage, Weldalio.Core.QuoteField.latest })
            {
                user_data = new Weldalio.Sdk.Quotes.RealtimeRequestArgs(reply_temp.securities, new List<QuoteField> { QuoteField.rise_percentage, QuoteField.latest })
            };
            brief_subscriptor = Weldalio.Sdk.DataService.Current.Provider.SendSubscription(args_sub) as Weldalio.Sdk.Quotes.GenericSubscriptor;
            brief_subscriptor.SetPushHandlerByUiThread(handle_TodayLimitUpper_securities_complation_push);
            GC_Timer_Instance.GetInstance().AddNewRequest(RequestorToday);

        }

        /// <summary>
        /// Parses the today JSON into TodayLimitSecurity and continues with a search request for
        /// its code keys. A null data object ends the chain.
        /// </summary>
        private void handle_TodayLimitUpper(Requestor req, ReplyData dataToday)
        {
            try
            {
                string jsonStr = (dataToday as Weldalio.Sdk.Quotes.http_ReplyData).data.ToString();
                var deserialized = JsonConvert.DeserializeObject<TodayLimitSecurity>(jsonStr);
                if (deserialized.data == null)
                {
                    GC_Timer_Instance.GetInstance().AddNewRequest(req);
                    return;
                }
                var args = new Weldalio.Sdk.Quotes.SearchLikeSecurityRequestArgs(GetCodeListByTodayData(deserialized)) { user_data = deserialized };
                var req_sim = Weldalio.Sdk.DataService.Current.Provider.SendRequest(args);
                req_sim.DoneUI(handle_TodayLimitUpper_securities_complation);
                GC_Timer_Instance.GetInstance().AddNewRequest(req);
            }
            catch (Exception)
            {

            }
        }


        #endregion
        /// <summary>
        /// Starts one request chain for the current mode. The two today modes send an HTTP request
        /// to one of two list endpoints. Yestoday first requests daily candles for the security and
        /// continues from their dates. A bad security or an unknown mode returns null.
        /// </summary>
        private Requestor do_request()
        {
            if (_security.IsBad)
                return null;
            if(_limitUpperType == LimitUpperType.TodayLimit || _limitUpperType == LimitUpperType.BreakLimit)
            {
                var requstor_args = new Weldalio.Sdk.Quotes.http_RequestArgs(_limitUpperType == LimitUpperType.TodayLimit ? "http://quotestats.example/app.php?appname=jrzt"
                    : "http://quotestats.example/app.php?appname=lxlrzt");
                var req = Weldalio.Sdk.DataService.Current.Provider.SendRequest(requstor_args);
                req.DoneUI(handle_TodayLimitUpper);
                return req;
            }
            else if(_limitUpperType == LimitUpperType.Yestoday)
            {
                var requstor_args = new Weldalio.Sdk.Quotes.CandleRequestArgs(_security, Weldalio.Core.Periods.day, "0", 1, new RightArgs { Status = RightStatus.None }, new List<QuoteField> { QuoteField.date_time }, false);
                Weldalio.Sdk.DataService.Current.Provider.SendRequest(requstor_args).DoneUI(Handle_YestodayLimitUpper);
                return reqYesToday;
            }
            return null;
        }


        /// <summary>
        /// JSON shape of the Yestoday reply: an update time and rows keyed by code string.
        /// </summary>
        public class LimitUpperSecurity
        {
            public string update_time
            {
                get;
                set;
            }

            public Dictionary<string, LimitUpperSecurityData> data
            {
                get;
                set;
            }
        }

        /// <summary>
        /// JSON shape of the today reply, with the same layout but TodayUpperSecurityData rows.
        /// </summary>
        public class TodayLimitSecurity
        {
            public string update_time
            {
                get;
                set;
            }

            public Dictionary<string, TodayUpperSecurityData> data
            {
                get;
                set;
            }
        }

        /// <summary>
        /// A double-click on a cell closes the preview and opens the quotation page; a double-click
        /// anywhere else closes the context menu instead.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(data_grid);
            IInputElement element = data_grid.InputHitTest(pos);
            if (element == null)
                return;
            if (Helpers.get_nearest_parent_with_type<DataGridCell>(element as DependencyObject) != null)
            {
                if (LimitGenePopup.IsOpen)
                {
                    LimitGenePopup.IsOpen = false;
                }
                go_to_quotation_page(sender, e);
            }
            else
            {
                ContextMenu.IsOpen = false;
            }
        }

        /// <summary>
        /// Records the right-clicked cell for ContextMenuOpening, and closes the menu when the
        /// click is not inside a cell of a row.
        /// </summary>
        private void DataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition(data_grid);
            IInputElement element = data_grid.InputHitTest(pos);
            if (element != null)
            {
                DataGridCell = Helpers.get_nearest_parent_with_type<DataGridCell>(element as DependencyObject);
                if (DataGridCell != null)
                {
                    DataGridRow row = Helpers.get_nearest_parent_with_type<DataGridRow>(DataGridCell);
                    if (row == null)
                    {
                        this.ContextMenu.IsOpen = false;
                        return;
                    }
                }
                else
                {
                    this.ContextMenu.IsOpen = false;
                    return;
                }
            }
        }
        /// <summary>
        /// Refuses to create a block when the block count has reached MaxCount and shows the limit
        /// tip. Otherwise it asks for a new block and, if one is returned that is not IsBad,
        /// registers it and adds any selected rows' securities to it.
        /// </summary>
        private void NewBlock_Click(object sender, RoutedEventArgs e)
        {
            if (BlockStockManager.current.GetBlockList().Count >= BlockStockManager.current.MaxCount)
            {
                Helpers.ShowMaxBlockTip(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
                return;
            }
            var block = Helpers.ShowCreateNewBlockWindow(Helpers.get_nearest_parent_with_type<WeldalioWindow>(this));
            if (!block.IsBad)
            {
                BlockStockManager.current.AddBlock(block.name, block.id);
                List<Security> selected_securities = GetSelectedSecuritiesWithMuitlSelect();
                if (selected_securities.Count > 0)
                {
                    BlockStockManager.current.AddSecurityToBlock(block.id, selected_securities);
                }
            }
        }

        /// <summary>
        /// Turns a long millisecond value into HH:mm:ss by dividing by 1000 before converting. Any
        /// other value type shows an empty string. ConvertBack returns its input unchanged.
        /// </summary>
        public class cell_DateTimeText_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string result = string.Empty;
                if (value is long)
                {
                    result = converter.to_datetime((long)value / 1000).ToString("HH:mm:ss");
                }
                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// Gives a security in the self-selected list the DataWhite brush and every other value the
        /// DataSecurityName brush.
        /// </summary>
        public class cell_SecurityName_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                Brush result = QuickBrushes.DataSecurityName;
                if (value is Security)
                {
                    result = Weldalio.Sdk.DataService.Current.Provider.selfstock.contains((Security)value) ? QuickBrushes.DataWhite : QuickBrushes.DataSecurityName;
                }
                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// Formats a string value as a percentage through FieldTextConverter with Percentage3 and a
        /// placeholder security. Non-string values show an empty string.
        /// </summary>
        public class cell_RisePercentText_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                string result = string.Empty;
                if (value is string)
                {
                    result = FieldTextConverter.Convert(new Security((Market)"", new Code(""))
                     , QuoteField.security_name, value.ToString(), FieldValueFormat.Percentage3, new Dictionary<Field, object>());
                }
                return result;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// Colours a rise-percentage string: text containing "--" is white, any other text
        /// containing "-" is falling, a value that parses to zero is white, and everything else is
        /// rising. For example, "-1.2" is falling, "0" white and "3.5" rising. Text that is not a
        /// number and has no "-" makes double.Parse throw.
        /// </summary>
        public class cell_RisePercentTextColor_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is string)
                {
                    if(value.ToString().Contains("--"))
                        return QuickBrushes.DataWhite;
                    if ((value as string).Contains("-"))
                        return QuickBrushes.DataFall;
                    else if (double.Parse(value.ToString()) == 0)
                        return QuickBrushes.DataWhite;
                    return QuickBrushes.DataRise;
                }
                return QuickBrushes.DataWhite;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// Shows a numeric string with two decimals, so "12.3456" becomes "12.35". "--" passes
        /// through unchanged, and non-string or unparsable values become "--".
        /// </summary>
        public class cell_CellFormat_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                try
                {
                    if (value is string)
                    {
                        if (value.ToString() == "--")
                            return value;
                        return double.Parse(value.ToString()).ToString("F2");
                    }
                }
                catch
                {
                    return "--";
                }
                return "--";
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        /// <summary>
        /// Shows a double with two decimals, so 0.5 becomes "0.50". Any non-double value becomes
        /// "--".
        /// </summary>
        public class cell_CellDoubleFormat_converter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                try
                {
                    if (value is double)
                    {
                        if (value.ToString() == "--")
                            return value;
                        return double.Parse(value.ToString()).ToString("F2");
                    }
                }
                catch
                {
                    return "--";
                }
                return "--";
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }
    }
}
