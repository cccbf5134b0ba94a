/*
 * Shows one security's price-volume distribution as a column of horizontal bars, one for each
 * traded price. Sampled price labels sit on the left, latest-price and previous-settlement markers
 * on the right, and detail rows, side averages and a turnover sub-widget sit below. Setting
 * Security or calling StartDataFeed leads to RequestData, which awaits a realtime snapshot of
 * latest and pre_settlement before it fetches the distribution, so the price comparisons made
 * later see the new values. UpdatePriceVolumeStatus turns each reply into list_data_souce,
 * _priceVolumeDetailDic and the side totals; FillDataTable then writes the grid rows and places
 * labels and markers from _cellHeight, and UpdateLatestPriceDetail fills the latest-price rows. A
 * realtime subscription keeps _lastest_price current, a two-second timer refetches the
 * distribution while _hasPush is set, and hovering a row fills a popup from the same detail
 * dictionary.
 */
using Weldalio.Core;
using Weldalio.Core.Auth.V1;
using Weldalio.Core.Data;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.Context.Misc;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Table;
using protocols = Weldalio.Sdk.NewProtocol;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Helpers = Weldalio.Sdk.Helpers;


namespace Weldalio.Widgets 
{
    //成交分布子控件
    public class VolumeStatisticWidget:Widget,ISecuritySettable
    {
        #region 组件
        #region Element
        #region Total Container
        /// <summary>
        /// Root layout. In row 0, three columns hold the left price labels, the bar grid and the
        /// right markers. Rows 1 to 3 hold the latest-price detail, the side averages and the
        /// turnover widget, as wired in InitializePage.
        /// </summary>
        Grid _mainGrid = new Grid();
        /// <summary>
        /// Vertical stack of sampled price labels, rebuilt on every FillDataTable pass. Each
        /// label's top margin is measured from the bottom of the label before it, not from the top
        /// of the column.
        /// </summary>
        StackPanel _firstLeftContainer = new StackPanel { Orientation = Orientation.Vertical, Margin = new Thickness(5, 0, 5, 0) };       
        /// <summary>
        /// A default StackPanel, so it stacks vertically. FillDataTable refills it with the
        /// latest-price and pre-close marker panels, and their order depends on which of the two
        /// prices is higher.
        /// </summary>
        StackPanel _firstRightContainer = new StackPanel();
        /// <summary>
        /// Latest-price detail block of four DockPanel rows. SizeChanged collapses it when the main
        /// grid is under 650 px tall.
        /// </summary>
        Grid _secondGird = new Grid { Margin = new Thickness(5, 0, 5, 0) };
        /// <summary>
        /// Turnover sub-widget created in the constructor. RequestData hands it the current
        /// security through ISecuritySettable before each fetch.
        /// </summary>
        Widget _turnoverWidgetGrid;
        /// <summary>
        /// Holds the side average prices and the more/less share bar. HandleElementVisible hides it
        /// for foreign-exchange markets.
        /// </summary>
        Grid _fourGrid = new Grid { Margin = new Thickness(5, 0, 5, 0) };
        DataGrid data_grid = new DataGrid();
        #endregion

        #region labels &data container
        /// <summary>
        /// Backing table with one column per caption, both typed ratio_value_data. Its DefaultView
        /// is the grid's ItemsSource, and FillDataTable keeps its row count equal to
        /// list_data_souce.
        /// </summary>
        DataTable data_table = new DataTable { };
        List<string> list_caption = new List<string>();
        String code_name = string.Empty;
        private double pre_close;
        private double max_transaction;
        #region Attach
        /// <summary>
        /// Passed as the width scale to every width_Convert in the bar cell template.
        /// </summary>
        private double max_panel_width = 180;
        /// <summary>
        /// PRICE and RATIO are both table column names and keys into each list_data_souce entry.
        /// BIDDING_RATIO is only a key in the entries and is folded into the RATIO cell value.
        /// </summary>
        private const string PRICE = "价格";
        private const string RATIO = "占成交总量比例";
        private const string BIDDING_RATIO = "竞买率%";
        /// <summary>
        /// Sum of volume over all levels with nonzero volume. It is the divisor for each price's
        /// share of total volume in the detail rows and the popup.
        /// </summary>
        private double total_transaction;
        /// <summary>
        /// Latest price from the snapshot and from pushes. ClearLastSecurityData sets it to 0,
        /// which UpdateLatestPriceDetail treats as having no price.
        /// </summary>
        private double _lastest_price;
        private Security _security = Security.BadSecurity;
        /// <summary>
        /// Scratch dictionary reused for each price level. A copy of it is what goes into
        /// list_data_souce, so the Clear at the next level does not empty rows already stored.
        /// </summary>
        private Dictionary<string, string> dic_data_item = new Dictionary<string, string>();
        /// <summary>
        /// One string dictionary per price level with nonzero volume, kept in reply order. The grid
        /// shows it reversed, so the last entry becomes the top row.
        /// </summary>
        private List<Dictionary<string, string>> list_data_souce = new List<Dictionary<string, string>> { };
        /// <summary>
        /// Per-price detail keyed by the price formatted with the security's decimal count. A
        /// lookup only hits if it formats the price the same way.
        /// </summary>
        private Dictionary<string, PriceVolumeDetail> _priceVolumeDetailDic = new Dictionary<string, PriceVolumeDetail>();
        #endregion
        DockPanel _latestPriceDockPanel = new DockPanel { Height = 20, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 3, 0, 0)};
        TextBlock _latestPriceTextBlock = new TextBlock { Margin = new Thickness(16, 0, 0, 0)};
        Label _latestPriceLabel = new Label { Content = "最新成交价"};
        DockPanel _latestPriceVolumeDockPanel = new DockPanel { Height = 20, Margin = new Thickness(0, 2, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        TextBlock _latestPriceVolumeTextBlock = new TextBlock { Margin = new Thickness(16, 0, 0, 0) };
        TextBlock _latestPriceVolumeInTotalTextBlock = new TextBlock { Margin = new Thickness(5,0,0,0)};
        Label _latestPriceVolumeLabel = new Label { Content = "成交量"};
        Label _latestPriceVolumeLabel2 = new Label { Content = "占总成交量", Margin = new Thickness(10, 0, 0, 0) };
        DockPanel _latestBuyTransactionDockPanel = new DockPanel { Margin = new Thickness(0, 2, 0, 0), Height = 20, VerticalAlignment = VerticalAlignment.Center };
        Label _buyTransactionLabel = new Label { Content = "多方成交"};
        TextBlock _buyTransactionTextBlock = new TextBlock { Margin = new Thickness(16, 0, 0, 0) };
        DockPanel _latestSoldTransactionDockPanel = new DockPanel { Margin = new Thickness(0, 2, 0, 3), Height = 20, VerticalAlignment = VerticalAlignment.Center };
        Label _soldTransactionLabel = new Label { Content = "空方成交" };
        TextBlock _soldTransactionTextBlock = new TextBlock { Margin = new Thickness(16, 0, 0, 0) };
        Label _moreAveragePrice = new Label { Content = "多方均价", VerticalAlignment=VerticalAlignment.Center };
        TextBlock _moreAveragePriceTextBlock = new TextBlock { Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        Label _lessAveragePrice = new Label { Content = "空方均价", Margin = new Thickness(10,0,0,0), VerticalAlignment = VerticalAlignment.Center };
        TextBlock _lessAveragePriceTextBlock = new TextBlock { Margin = new Thickness(5, 0, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
        Label _moreLabel = new Label { Content = "多", VerticalAlignment = VerticalAlignment.Center};
        TextBlock _moreLabelTextBlock = new TextBlock { Margin = new Thickness(20, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        Rectangle _moreLabelRectangle = new Rectangle { Height = 10, VerticalAlignment = VerticalAlignment.Center };
        Label _lessLabel = new Label { Content = "空", HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center};
        TextBlock _lessLabelTextBlock = new TextBlock { Margin = new Thickness(0, 0, 20, 0),  VerticalAlignment = VerticalAlignment.Center };
        Rectangle _lessLabelRectangle = new Rectangle { Height = 10,  VerticalAlignment = VerticalAlignment.Center };
        #endregion
        #region PopUpWindow
        /// <summary>
        /// Hover popup for a row's detail. DataGrid_MouseLeave, StopDataFeed and each new hover
        /// close it.
        /// </summary>
        TopMostPopup _dataGridRowPopup = new TopMostPopup { IsOpen = false, Topmost = false, };
        private SortedDictionary<int, double> _indexToHeightMap = new SortedDictionary<int, double>();//记录最新成交价margin离上一个价格的差距
        StackPanel _rightLatestPriceStackPanel = new StackPanel { Orientation = Orientation.Horizontal };
        Label _rightLatestPriceLabel = new Label { HorizontalAlignment = HorizontalAlignment.Right };
        StackPanel _rightPreCloseStackPanel = new StackPanel { Orientation = Orientation.Horizontal };
        Label _rightPreCloseLabel = new Label { HorizontalAlignment = HorizontalAlignment.Right };

        DockPanel _popUpLatestPriceDockPanel = new DockPanel { Height = 20 };
        TextBlock _popUpLatestPriceTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, FontSize = 12};
        Label _popUpLatestPriceLabel = new Label { Content = "成交价", FontSize = 12 };
        DockPanel _popUpLatestPriceVolumeDockPanel = new DockPanel { Height = 20 };
        TextBlock _popUpLatestPriceVolumeTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, FontSize = 12};
        Label _popUpLatestPriceVolumeLabel = new Label { Content = "成交量", FontSize = 12 };
        DockPanel _popUpLastestPriceVolumeDockePanel2 = new DockPanel { Height = 20 };
        TextBlock _popUpLatestPriceVolumeInTotalTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, FontSize = 12};
        Label _popUpLatestPriceVolumeLabel2 = new Label { Content = "占总成交量比例", FontSize = 12 };
        DockPanel _popUpLatestBuyTransactionDockPanel = new DockPanel { Height = 20 };
        Label _popUpBuyTransactionLabel = new Label { Content = "多方成交", FontSize = 12 };
        TextBlock _popUpBuyTransactionTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, FontSize = 12};
        DockPanel _popUpLatestSoldTransactionDockPanel = new DockPanel { Height = 20 };
        Label _popUpSoldTransactionLabel = new Label { Content = "空方成交", FontSize = 12 };
        TextBlock _popUpSoldTransactionTextBlock = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right, FontSize = 12};
        #endregion
        /// <summary>
        /// Realtime subscriptions for the latest price. The list is emptied before each new
        /// subscription and in StopDataFeed, so RequestLatestPriceData adds at most one job per
        /// call.
        /// </summary>
        List<DataPushJob> _latestPriceJobs = new List<DataPushJob>();
        #endregion
        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread-pool thread, which is why the tick
        /// handler sends its UI work through the Dispatcher.
        /// </summary>
        System.Timers.Timer _timer = new System.Timers.Timer();
        /// <summary>
        /// Gate for the timer. A tick refetches only while this is true, and a non-empty reply sets
        /// it back to false.
        /// </summary>
        private bool _hasPush = false;
        /// <summary>
        /// Row height derived from the grid height and the level count. It is also the unit used to
        /// place price labels and marker panels.
        /// </summary>
        private double _cellHeight;
        /// <summary>
        /// Number of levels in the last non-empty reply. While it is 0, SizeChanged skips row
        /// sizing and the refetch.
        /// </summary>
        private int _volumeDistributionCount;
        /// <summary>
        /// Realtime snapshot and push fields. The pre_settlement value is stored in pre_close,
        /// which is the reference for every rise, fall or unchanged colour in this class.
        /// </summary>
        private List<QuoteField> _fields= new List<QuoteField> { QuoteFields.latest, QuoteFields.pre_settlement};
        /// <summary>
        /// Fields sent with each price-volume distribution request, both the one-shot request and
        /// the timer refetch.
        /// </summary>
        private readonly QuoteField[] _subscribeVolumeDistributeFields = new[] { QuoteFields.date_time, QuoteFields.transaction_volume, QuoteFields.out_volume };
        private List<Field> trend_fields = new List<Field>{QuoteFields.lead_index,QuoteFields.average_price,QuoteFields.transaction_amount};
        #endregion
        #region ThemeConfiguration
        private WeldalioIcon QuitImage = new WeldalioIcon("DrawingGroup.Quit");
        #endregion
        /// <summary>
        /// Absolute top offsets of the two marker panels from the last FillDataTable row that
        /// matched each price. If no row matches in a later pass, they keep their older values.
        /// </summary>
        private double latestMarginTop, preCloseMarginTop;
        /// <summary>
        /// Always reports true, and assignments are ignored.
        /// </summary>
        public override bool isLogicSealMember { get => true; set { } }
        /// <summary>
        /// The order of steps matters. The turnover widget must exist before InitializePage puts it
        /// in row 3, and the table columns are built before the grid is bound to the table. The
        /// timer gets its 2000 ms interval here but is not started; StartDataFeed and
        /// RequestVolumeDistributionData enable it.
        /// </summary>
        public VolumeStatisticWidget(ViewableModule parent_module) : base(parent_module)
        {
            Child = CreateDefaultLayout(); 
            //成交分布小组件
            this._turnoverWidgetGrid = ModuleHost.CreateWidget(WidgetKeys.TurnoverStatistic);
            this._turnoverWidgetGrid.Margin = new Thickness(5, 0, 5, 0);
            InitializePage();
            InitializeDataTable();
            InitializeDataGrid();
            data_grid.AutoGeneratingColumn += delegate (object sender, DataGridAutoGeneratingColumnEventArgs e)
            {
                ColumnStyleCustomization(sender, e);
            };
            SizeChanged += VolumeStatisticWidget_SizeChanged;
            _timer.Interval = 2000;
            _timer.Elapsed += VolumeDistribution_TimerElapsed;
        }
        /// <summary>
        /// Splits the main grid's rendered height 70/12/12/6 percent among the bar grid, the detail
        /// block, the turnover widget and the averages grid, then refits the rows. For example, a
        /// height of 800 gives a 560 px grid, and with 40 levels RowHeight is 560 / 40 - 0.15 =
        /// 13.85. RequestData then runs again so labels and markers are placed with the new cell
        /// height.
        /// </summary>
        private void VolumeStatisticWidget_SizeChanged(object sender, RoutedEventArgs e)
        {
            var currentHeight = _mainGrid.RenderSize.Height;
            // The rendered height is 0 before the first layout pass. Skipping that case keeps the
            // earlier heights instead of setting everything to zero.
            if(currentHeight!=0)
            {
                this.data_grid.Height = _mainGrid.RenderSize.Height * 0.7;
                this._secondGird.Height = _mainGrid.RenderSize.Height * 0.12;
                this._turnoverWidgetGrid.Height = _mainGrid.RenderSize.Height * 0.12;
                this._fourGrid.Height = _mainGrid.RenderSize.Height * 0.06;
            }         
                  
            if (_volumeDistributionCount != 0)
            {
                _cellHeight = this.data_grid.Height / _volumeDistributionCount - 0.15;
                this.data_grid.RowHeight = _cellHeight;
                RequestData();
            }
            // Below 650 px the detail block is collapsed to leave the space to the bars. This
            // check also runs when the height is 0, which collapses the block.
            if (currentHeight < 650)
                this._secondGird.Visibility = Visibility.Collapsed;
            else
                this._secondGird.Visibility = Visibility.Visible;
        }
        private void ColumnStyleCustomization(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.PropertyName == RATIO)
            {
                BindTemplateColumn(e);
            }
            else
            {
                Style style_element = new Style(typeof(TextBlock));
                style_element.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Right));
                style_element.Setters.Add(new Setter(VerticalAlignmentProperty, VerticalAlignment.Center));
                DataGridTextColumn col = new DataGridTextColumn();
                Style cell_style = Theme.MakeCellStyleCopy();
                col.Width = DataGridLength.Auto;
                col.MinWidth = 50;

                Binding bind = new Binding(e.PropertyName);
                col.Binding = bind;

                DataGridColumnHeader header = new DataGridColumnHeader();
                header.Content = new TextBlock() { Text = e.PropertyName };
                header.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Right);
                header.SetValue(DataGridColumnHeader.ForegroundProperty, Theme.Brushes[BrushKeys.DataUnchanged]);
                col.Header = header;
                // Both blocks bind the same PRICE cell through color_Convert. The one with type_id
                // 0 feeds the cell foreground, and the one with type_id 1 feeds the background.
                if (e.PropertyName == PRICE)
                {
                    Binding b2 = new Binding(e.PropertyName);
                    color_Convert cc = new color_Convert();
                    b2.Converter = cc;
                    cc.type_id = 0;

                    cell_style.Setters.Add(new Setter(DataGridCell.ForegroundProperty, b2));
                }
                if (e.PropertyName == PRICE)
                {
                    Binding b2 = new Binding(e.PropertyName);
                    color_Convert cc = new color_Convert();
                    b2.Converter = cc;
                    cc.type_id = 1;

                    cell_style.Setters.Add(new Setter(Border.BackgroundProperty, b2));
                }

                col.CellStyle = cell_style;


                col.ElementStyle = style_element;
                col.Visibility = Visibility.Collapsed;
                e.Column = col;
            }
        }
        /// <summary>
        /// Builds the bar cell as a tree: a DockPanel root, then a Border whose width comes from
        /// converter id 3, then a 1 px DockPanel whose width comes from id 0, holding a
        /// fall-coloured and a rise-coloured 1 px rectangle (ids 1 and 2). Every width is bound to
        /// the same ratio_value_data cell with max_panel_width as the scale. Both rectangles dock
        /// left, so the rise part is drawn right after the fall part.
        /// </summary>
        private void BindTemplateColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            // Star width with weight 50, so this column takes the width left over in the grid.
            DataGridTemplateColumn col = new DataGridTemplateColumn { Width = new DataGridLength(50, DataGridLengthUnitType.Star) };
            DataTemplate template = new DataTemplate();
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(DockPanel));
            root.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            FrameworkElementFactory rect_partent = new FrameworkElementFactory(typeof(Border));
            rect_partent.SetValue(Border.BorderThicknessProperty, new Thickness(0));
            rect_partent.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            Binding b = new Binding(e.PropertyName);
            width_Convert c = new width_Convert { m_width_id = 3, max_panel_width = max_panel_width };
            b.Converter = c;

            rect_partent.SetBinding(FrameworkElement.WidthProperty, b);
            FrameworkElementFactory r_partent = new FrameworkElementFactory(typeof(DockPanel));
            r_partent.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
            r_partent.SetValue(FrameworkElement.HeightProperty, 1.0);
            Binding b1 = new Binding(e.PropertyName);
            width_Convert c1 = new width_Convert { m_width_id = 0, max_panel_width = max_panel_width };
            b1.Converter = c1;

            r_partent.SetBinding(FrameworkElement.WidthProperty, b1);

            FrameworkElementFactory r1 = new FrameworkElementFactory(typeof(Rectangle));
            FrameworkElementFactory r2 = new FrameworkElementFactory(typeof(Rectangle));
            r1.SetValue(FrameworkElement.HeightProperty, 1.0);
            r1.SetValue(DockPanel.DockProperty, Dock.Left);
            r1.SetValue(Rectangle.FillProperty, Theme.Brushes[BrushKeys.DataFall]);
            Binding b2 = new Binding(e.PropertyName);
            width_Convert c2 = new width_Convert { m_width_id = 1, max_panel_width = max_panel_width };
            b2.Converter = c2;

            r1.SetBinding(FrameworkElement.WidthProperty, b2);
            r2.SetValue(FrameworkElement.HeightProperty, 1.0);
            r2.SetValue(DockPanel.DockProperty, Dock.Left);
            r2.SetValue(Rectangle.FillProperty, Theme.Brushes[BrushKeys.DataRise]);
            Binding b3 = new Binding(e.PropertyName);
            width_Convert c3 = new width_Convert { m_width_id = 2, max_panel_width = max_panel_width };
            b3.Converter = c3;

            r2.SetBinding(FrameworkElement.WidthProperty, b3);
            r_partent.AppendChild(r1);
            r_partent.AppendChild(r2);

            rect_partent.AppendChild(r_partent);
            root.AppendChild(rect_partent);


            DataGridColumnHeader colHeader = new DataGridColumnHeader();
            colHeader.Content = e.PropertyName;
            colHeader.SetValue(DataGridColumnHeader.HorizontalContentAlignmentProperty, HorizontalAlignment.Left);
            colHeader.SetValue(DataGridColumnHeader.ForegroundProperty, Theme.Brushes[BrushKeys.DataUnchanged]);


            col.Header = colHeader;

            template.VisualTree = root;
            col.CellTemplate = template;
            e.Column = col;
        }
        /// <summary>
        /// The setter always stores the new security. Only a visible widget clears the old values
        /// and refetches at once; otherwise the fetch waits until StartDataFeed.
        /// </summary>
        public Security Security
        {
            get { return _security; }
            set
            {
                {
                    _security = value;
                    if (IsVisible)
                    {
                        ClearLastSecurityData();
                        RequestData();
                    }
                }
            }
        }
        /// <summary>
        /// Resets the values carried over from the previous security, so colours and the detail
        /// lookup don't use its prices. StopDataFeed, which runs inside RequestData, clears the
        /// grid rows separately.
        /// </summary>
        void ClearLastSecurityData()
        {
            _lastest_price = 0;
            pre_close = 0;
            _priceVolumeDetailDic.Clear();
        }
        /// <summary>
        /// Hides the averages and share-bar grid for foreign-exchange markets and shows it for
        /// every other market.
        /// </summary>
        void HandleElementVisible()
        {
            if (_security.Market.IsForeignExchange())
                this._fourGrid.Visibility = Visibility.Collapsed;
            else
                this._fourGrid.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// This is async void, so callers do not wait for it. StopDataFeed first drops the old rows
        /// and subscriptions. The latest-price snapshot is awaited before the distribution request
        /// so that _lastest_price and pre_close are current when FillDataTable and
        /// UpdateLatestPriceDetail compare against them.
        /// </summary>
        private async void RequestData()
        {
            if (IsVisible)
            {
                HandleElementVisible();
                (_turnoverWidgetGrid as ISecuritySettable).Security = _security;
                StopDataFeed();
                // The pre-close marker stays hidden until a FillDataTable row's price equals
                // pre_close.
                this._rightPreCloseStackPanel.Visibility = Visibility.Collapsed;
                await RequestLatestPriceData();
                RequestVolumeDistributionData();
            }
        }
        /// <summary>
        /// Fills the side average prices and the share bar. An all-zero call, which is how the
        /// empty-data case calls it, shows dashes and zero-width bars, and any negative argument
        /// returns and leaves the previous display as it was. Otherwise the averages are coloured
        /// against pre_close and each share is that side's fraction of total volume. For example,
        /// moreCount 300 and lessCount 100 show 75.0% and 25.0% with bar widths of 75 and 25 px, so
        /// the two bars add up to 100 px.
        /// </summary>
        private void UpdateAveragePriceData(double moreAveragePrice,double lessAveragePrice , double moreCount,double lessCount)
        {
            // moreAveragePrice == moreCount && moreCount == 0 holds only when both values are 0.
            if (moreAveragePrice == moreCount && moreCount == 0)
            {
                this._moreAveragePriceTextBlock.Text = "--";
                this._lessAveragePriceTextBlock.Text = "--";
                this._moreAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataUnchanged);
                this._lessAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataUnchanged);
                this._moreLabelTextBlock.Text = "--";
                this._moreLabelRectangle.Width = 0;
                this._lessLabelRectangle.Width = 0;
                this._lessLabelTextBlock.Text = "--";
            }
            else if (moreAveragePrice < 0 || lessAveragePrice < 0 || moreCount < 0 || lessCount < 0 )
            {
                return;
            }
            else
            {
                // Builds a format of "F" plus the security's decimal count; for example, F2 prints
                // 10.1 as 10.10.
                var format = "F" + _security.GetCodeDecimal().ToString();
                _moreAveragePriceTextBlock.Text = moreAveragePrice.ToString(format);
                _lessAveragePriceTextBlock.Text = lessAveragePrice.ToString(format);
                if (moreAveragePrice > pre_close)
                {
                    this._moreAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (moreAveragePrice < pre_close)
                {
                    this._moreAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    this._moreAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataUnchanged);
                }
                if (lessAveragePrice > pre_close)
                {
                    this._lessAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (lessAveragePrice < pre_close)
                {
                    this._lessAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    this._lessAveragePriceTextBlock.SetForegroundKey(BrushKeys.DataUnchanged);
                }
                this._moreLabelTextBlock.Text = (moreCount / (moreCount + lessCount) * 100).ToString("F1") + "%";
                this._moreLabelRectangle.Width = 100 * (moreCount / (moreCount + lessCount));
                this._lessLabelRectangle.Width = 100 * (lessCount / (moreCount + lessCount));
                this._lessLabelTextBlock.Text = (lessCount / (moreCount + lessCount) * 100).ToString("F1") + "%";

            }          
        }
        /// <summary>
        /// Reads a snapshot of latest and pre_settlement, then replaces the subscription. If the
        /// reply has no entry for the security, the method returns before subscribing, and because
        /// RequestData has already cleared the jobs, no latest-price job is left.
        /// </summary>
        private async Task RequestLatestPriceData()
        {
            RealtimeReplyData reply_data = new RealtimeReplyData(await protocols.DataCenter.RequestRealtimeV2(_security, _fields), null);
            if (!reply_data.data.ContainsKey(_security))
            {
                return;
            }
            var latestPrice = reply_data.data[_security][QuoteFields.latest].TryValueAsDouble(out var new_latest_price);
            // TryValueAsDouble writes the pre_settlement value straight into the pre_close field.
            reply_data.data[_security][QuoteFields.pre_settlement].TryValueAsDouble(out pre_close);
            // A NaN latest value keeps the previous price, which is 0 right after a change of
            // security.
            if (!double.IsNaN(new_latest_price))
            {
                _lastest_price = new_latest_price;
            }
            _latestPriceJobs?.Stop();
            _latestPriceJobs.Clear();
            // Visibility is checked again after the await, because the widget may have been hidden
            // while the request was running.
            if (IsVisible)
            {
                var latestPriceJob = protocols.DataCenter.SubscribeRealtimeV2(_security, _fields);
                latestPriceJob.Pushed += LatestPrice_Pushed;
                _latestPriceJobs.Add(latestPriceJob);
            }

        }
        /// <summary>
        /// Push handler that only updates _lastest_price. The screen shows the new price at the
        /// next UpdateLatestPriceDetail, which comes from a timer refresh or a new request. Pushes
        /// with no data are ignored.
        /// </summary>
        private void LatestPrice_Pushed(DataPushJob pushJob, DataResponse data_response)
        {
            RealtimeReplyData reply_data = new RealtimeReplyData(data_response as DataResponseV2, _security,_fields);
            if (reply_data.data.Count > 0)
            {
                var latestPrice = reply_data.data[_security][QuoteFields.latest].TryValueAsDouble(out var new_latest_price);
                if (!double.IsNaN(new_latest_price))
                {
                    _lastest_price = new_latest_price;
                }
            }
        }
        /// <summary>
        /// One-shot distribution fetch followed by the UI update. Disabling and then enabling the
        /// timer restarts its 2000 ms count from this refresh. A hidden widget leaves the timer
        /// off.
        /// </summary>
        private async void RequestVolumeDistributionData()
        {
            PriceVolumeStatusReplyData reply_data = new PriceVolumeStatusReplyData(await protocols.DataCenter.RequestPriceVolumeDistributionV2(_security, _subscribeVolumeDistributeFields));
            UpdatePriceVolumeStatus(reply_data);
            UpdateLatestPriceDetail();
            _timer.Enabled = false;
            if (IsVisible)
                _timer.Enabled = true;
        }
        /// <summary>
        /// Timer tick, run off the UI thread. It refetches only while _hasPush is set and applies a
        /// non-empty reply on the Dispatcher at Render priority, because the update touches UI
        /// elements. An empty reply leaves _hasPush set, so the next tick tries again.
        /// </summary>
        private async void VolumeDistribution_TimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!_hasPush)
                return;
            DataResponseV2 reply_data_2 = await protocols.DataCenter.RequestPriceVolumeDistributionV2(_security, _subscribeVolumeDistributeFields);
            var reply_data = new PriceVolumeStatusReplyData(reply_data_2);
            if (reply_data.data.Count > 0)
            {
                this._hasPush = false;

                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render,
                    new Action(() =>
                {
                    UpdatePriceVolumeStatus(reply_data);
                    UpdateLatestPriceDetail();
                }));
            }
        }
        /// <summary>
        /// Turns a distribution reply into display state. For a non-empty reply it recomputes the
        /// row height; rebuilds list_data_souce, the per-price details, the max and total volume
        /// and the volume-weighted side averages; then calls FillDataTable. For an empty reply it
        /// trims the table to one blank row, shows dashes for the averages and hides both markers.
        /// </summary>
        public void UpdatePriceVolumeStatus(PriceVolumeStatusReplyData reply)
        {
            if (reply.data.Count != 0)
            {
                _volumeDistributionCount = reply.data.Count;
                _cellHeight = this.data_grid.Height / _volumeDistributionCount - 0.15;
                this.data_grid.RowHeight = _cellHeight;
            }

            int count = reply.data.Count;
            //没有数据
            if (count == 0)
            {
                // ItemsSource is detached while rows are removed and reattached afterwards, so the
                // grid rebinds once to the final set of rows.
                if (data_table.Rows.Count > count)
                {
                    data_grid.ItemsSource = null;

                    // count is 0 here, so this removes rows from the front until the table is
                    // empty.
                    for (int i = data_table.Rows.Count - count; i > 0; i--)
                    {
                        data_table.Rows.RemoveAt(0);
                    }
                    data_grid.ItemsSource = data_table.DefaultView;
                }
                // One blank row is kept so the grid is never empty, and SelectedIndex 0 selects
                // that row.
                if (data_table.Rows.Count == 0)
                {
                    data_table.Rows.Add();
                }

                data_grid.SelectedIndex = 0;
                UpdateAveragePriceData(0, 0, 0, 0);
                this._rightLatestPriceStackPanel.Visibility = Visibility.Collapsed;
                this._rightPreCloseStackPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                list_data_souce.Clear();
                max_transaction = 0;
                total_transaction = 0;
                var format = "F" + _security.GetCodeDecimal().ToString();
                // Side totals. A level's out_volume counts for the more side and the rest of its
                // volume for the less side; each side's amount is volume times the level's price.
                double moreSideTotalTransactionAmount = 0, lessSideTotalTransactionAmount = 0, moreSideTransactionVolume = 0,lessSideTransaction = 0; 
                foreach (var item in  reply.data)
                {
                    string form_price = item[QuoteFields.latest].ValueAsDouble().ToString(format);
                    var price_volume = item[QuoteFields.transaction_volume].ValueAsDouble();
                    var out_volume = item[QuoteFields.out_volume].ValueAsDouble();
                    var transaction_times = item[QuoteFields.transaction_count].ValueAsDouble();
                    var unusual_type = item[QuoteFields.unusual_type].ValueAsDouble();
                    // unusual_type is used as the more-side trade count, and the rest of
                    // transaction_count as the less-side count.
                    PriceVolumeDetail priceVolumeDetail = new PriceVolumeDetail
                    {
                        TransactionVolume = price_volume,
                        TransactionTimes = transaction_times,
                        MoreSideTransationTimes = unusual_type,
                        LessSideTransactionTimes = transaction_times - unusual_type,
                        MoreSideTransactionVolumeCount = out_volume,
                        LessSideTransactionVolumeCount = price_volume - out_volume

                    };

                    // Worked example: levels 10.00 (volume 100, out 60) and 10.10 (volume 50, out
                    // 10). The more side gives 60*10.00 + 10*10.10 = 701 over 70 lots, an average
                    // of about 10.014. The less side gives 40*10.00 + 40*10.10 = 804 over 80 lots,
                    // an average of 10.05.
                    moreSideTotalTransactionAmount += out_volume * item[QuoteFields.latest].ValueAsDouble();
                    lessSideTotalTransactionAmount += (price_volume - out_volume) * item[QuoteFields.latest].ValueAsDouble();
                    moreSideTransactionVolume += out_volume;
                    lessSideTransaction += price_volume - out_volume;
                    // If two levels format to the same string, only the later detail is kept.
                    if (_priceVolumeDetailDic.ContainsKey(form_price))
                    {
                        _priceVolumeDetailDic.Remove(form_price);
                    }
                    _priceVolumeDetailDic.Add(form_price, priceVolumeDetail);

                    // Out volume as a percent of the level's volume, with up to two decimals. It
                    // is computed before the volume check but stored only when the volume is
                    // nonzero.
                    var ratio = (out_volume / price_volume * 100).ToString("0.##");

                    // Zero-volume levels stay in the detail dictionary but get no row and add
                    // nothing to the max or the total.
                    if (price_volume != 0)
                    {
                        dic_data_item.Clear();
                        dic_data_item.Add(PRICE, form_price);
                        dic_data_item.Add(RATIO, price_volume.ToString());
                        dic_data_item.Add(BIDDING_RATIO, ratio);
                        var copy = new Dictionary<string, string>(dic_data_item);
                        list_data_souce.Add(copy);
                        max_transaction = Math.Max(max_transaction, price_volume);
                        total_transaction += price_volume;
                    }
                }
                //处理具体细节信息
                if(moreSideTransactionVolume!=0 && lessSideTransaction != 0)
                {
                    // This runs only when both sides have volume, so neither division is by zero.
                    // If one side is 0, the averages and the share bar from the previous update
                    // stay on screen.
                    var moreSideTransactionAvgPrice = moreSideTotalTransactionAmount / moreSideTransactionVolume;
                    var lessSideTransactionAvgPrice = lessSideTotalTransactionAmount / lessSideTransaction;
                    UpdateAveragePriceData(moreSideTransactionAvgPrice, lessSideTransactionAvgPrice, moreSideTransactionVolume,lessSideTransaction);
                }
               
                FillDataTable();
            }
        }

        /// <summary>
        /// Fills the latest-price rows. With no price (0 or NaN) it shows dashes. The price is
        /// coloured rise or fall against pre_close and keeps the unchanged brush set on the first
        /// line when the two are equal. The detail lookup formats the price with the same decimal
        /// count as the dictionary keys. If there is no match it returns, leaving the volume and
        /// side texts from the previous call.
        /// </summary>
        private void UpdateLatestPriceDetail()
        {
            this._latestPriceTextBlock.SetForegroundKey(BrushKeys.DataUnchanged);
            if (_lastest_price == 0 || double.IsNaN(_lastest_price))
            {
                this._latestPriceTextBlock.Text = "--";
                this._latestPriceVolumeTextBlock.Text = "--";
                this._latestPriceVolumeInTotalTextBlock.Text = "--";
                this._buyTransactionTextBlock.Text = "--";
                this._soldTransactionTextBlock.Text = "--";
                return;
            }
            var format = "F" + _security.GetCodeDecimal().ToString();
            this._latestPriceTextBlock.Text = _lastest_price.ToString(format);
            if (_lastest_price > pre_close)
            {
                this._latestPriceTextBlock.SetForegroundKey(BrushKeys.DataRise);
            }
            else if (_lastest_price < pre_close)
            {
                this._latestPriceTextBlock.SetForegroundKey(BrushKeys.DataFall);
            }
            _priceVolumeDetailDic.TryGetValue(_lastest_price.ToString(format), out var detail);
            if (detail == null)
                return;
            this._latestPriceVolumeTextBlock.Text = detail.TransactionVolume.ToString() + "手";
            // Share of the day's total volume; for example, a volume of 50 with a total of 400
            // prints 12.5%.
            this._latestPriceVolumeInTotalTextBlock.Text = (detail.TransactionVolume / total_transaction * 100).ToString("F1") + "%";
            double moreSidePercent,lessSidePercent;
            var total = detail.MoreSideTransactionVolumeCount + detail.LessSideTransactionVolumeCount;
            // A level with no volume on either side shows 0.0% for both sides instead of dividing
            // by zero.
            if( total == 0)
            {
                moreSidePercent = lessSidePercent = 0;
            }
            else
            {
                moreSidePercent = detail.MoreSideTransactionVolumeCount/ total *100;
                lessSidePercent = detail.LessSideTransactionVolumeCount / total * 100;
            }
            // Each side shows lots, that side's percent of this level's volume, and its trade
            // count.
            this._buyTransactionTextBlock.Text = $"{detail.MoreSideTransactionVolumeCount}手/{moreSidePercent.ToString("F1")}%    {detail.MoreSideTransationTimes}笔";
            this._soldTransactionTextBlock.Text = $"{detail.LessSideTransactionVolumeCount}手/{lessSidePercent.ToString("F1")}%    {detail.LessSideTransactionTimes}笔";
        }
        /// <summary>
        /// Builds the right-side marker panels. The latest-price panel gets a single 15×1 px line
        /// in the DataFieldValue brush. The pre-close panel gets a line in the C2 brush, the 昨结
        /// label and the value label that FillDataTable fills in.
        /// </summary>
        void InitializeTopRightContainer()
        {
            Rectangle pre_close_line = new Rectangle { Width = 15, Height = 1, HorizontalAlignment = HorizontalAlignment.Right };
            pre_close_line.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataFieldValue);
            _rightLatestPriceStackPanel.Children.Add(pre_close_line);
            Rectangle line = new Rectangle { Width = 15, Height = 1, HorizontalAlignment = HorizontalAlignment.Right };
            line.SetResourceReference(Rectangle.FillProperty, BrushKeys.C2);

            Label pre_close_label = new Label { HorizontalAlignment = HorizontalAlignment.Right };
            pre_close_label.Content = "昨结";
            pre_close_label.SetFontSizeKey(FontKeys.Smallest);
            _rightPreCloseLabel.SetFontSizeKey(FontKeys.Smallest);
            _rightPreCloseStackPanel.Children.Add(line);
            _rightPreCloseStackPanel.Children.Add(pre_close_label);
            _rightPreCloseStackPanel.Children.Add(_rightPreCloseLabel);
        }
        /// <summary>
        /// Writes list_data_souce into the table in reverse order, with the last entry on the top
        /// row, and places the labels and markers. Rows are first added or removed so the two
        /// counts match. Each row gets a PRICE cell, with text only on sampled rows, and a RATIO
        /// cell carrying the volume, the out-volume percent, the max and the total for the bar
        /// converters. Finally the two marker panels are stacked in _firstRightContainer with
        /// margins worked out from absolute row offsets.
        /// </summary>
        public void FillDataTable()
        {
            int data_table_count = data_table.Rows.Count;
            // Adds only the missing rows. When the table already has enough, the loop bound is not
            // positive and nothing is added.
            for (int i = 0; i < list_data_souce.Count - data_table_count; i++)
            {
                data_table.Rows.Add();
            }
            if (data_table.Rows.Count > list_data_souce.Count)
            {
                data_grid.ItemsSource = null;

                for (int i = data_table.Rows.Count - list_data_souce.Count; i > 0; i--)
                {
                    data_table.Rows.RemoveAt(0);
                }
                data_grid.ItemsSource = data_table.DefaultView;
            }
            // Labels are rebuilt from scratch, and CreateIndexDic picks which list indices get
            // one.
            _firstLeftContainer.Children.Clear();
            _indexToHeightMap.Clear();
            CreateIndexDic(list_data_souce.Count);
            var preKey = 0;
            var format = "F" + _security.GetCodeDecimal().ToString();
            double latestMarginBottom = 0;
            double preCloseMarginBottom = 0;
            // With any levels, the largest key is list count minus 1, the top row, because
            // CreateIndexDic always starts there.
            var maxIndex = 0; 
            if(_indexToHeightMap.Count>0)
            {
                maxIndex = _indexToHeightMap.Last().Key;
            }
            for (int i = list_data_souce.Count - 1; i >= 0; i--)
            {
                // Row and index both count from the top, so list index i lands in table row Count
                // - 1 - i.
                var row = data_table.Rows[list_data_souce.Count - 1 - i];
                var item = list_data_souce[i];
                string Foreground;
                double price = Convert.ToDouble(item[PRICE]);
                // The price is parsed back from a string already formatted to the security's
                // decimals and then compared exactly with pre_close.
                if (price == pre_close)
                {
                    Foreground = BrushKeys.DataUnchanged;
                }
                else if (price > pre_close)
                {
                    Foreground = BrushKeys.DataRise;
                }
                else
                {
                    Foreground = BrushKeys.DataFall;
                }
                int index = list_data_souce.Count - i - 1;
                // latestMarginTop is recorded here. The margin set on the panel now is overwritten
                // after the loop, and latestMarginBottom uses the panel's rendered height from the
                // last layout pass.
                if (price == _lastest_price)
                {
                    latestMarginTop = index * _cellHeight;
                    this._rightLatestPriceStackPanel.Margin = new Thickness(0, latestMarginTop, 0, 0);

                    this._rightLatestPriceStackPanel.Visibility = Visibility.Visible;
                    latestMarginBottom = this._rightLatestPriceStackPanel.RenderSize.Height + latestMarginTop;

                }
                if (pre_close == price)
                {
                    preCloseMarginTop = index * _cellHeight;
                    this._rightPreCloseLabel.Content = price.ToString(format);
                    this._rightPreCloseStackPanel.Visibility = Visibility.Visible;
                    preCloseMarginBottom = this._rightPreCloseStackPanel.RenderSize.Height + preCloseMarginTop;
                }
                Brush cc = Theme.Brushes[Foreground];
                // Sampled rows get a label. The first label, on the top row (maxIndex), sits at
                // offset 0. Each later one is offset from the previous label's top minus 16,
                // because in the vertical stack it already starts below that label. With
                // _cellHeight 10 and 20 levels, labels on rows 0, 2 and 4 get margins 0, 20-0-16 =
                // 4 and 40-20-16 = 4.
                if (_indexToHeightMap.Count > 0 && _indexToHeightMap.ContainsKey(i))
                {
                    var textBlock = new TextBlock();
                    textBlock.Text = item[PRICE];
                    textBlock.SetForegroundKey(Foreground);
                    textBlock.SetFontSizeKey(FontKeys.Smallest);
                    if (i == maxIndex)
                    {
                        preKey = i;
                    }
                    // marginHeight is the absolute top of the previous label, which was stored in
                    // the map when that label was placed.
                    _indexToHeightMap.TryGetValue(preKey, out double marginHeight);
                    _indexToHeightMap.Remove(i);
                    preKey = i;
                    var topDistance = index * _cellHeight - marginHeight - 16;
                    if (i == maxIndex)
                    {
                        topDistance = index * _cellHeight - marginHeight;
                    }
                    textBlock.Margin = new Thickness(0, topDistance, 0, 0);
                    // The map entry is replaced by this label's absolute top, for the next label
                    // to read.
                    _indexToHeightMap.Add(i, index * _cellHeight);
                    _firstLeftContainer.Children.Add(textBlock);
                    // The last ratio_value_data argument is 1 only on the row whose price equals
                    // the latest price.
                    if (price == _lastest_price)
                    {
                        row[PRICE] = new ratio_value_data(item[PRICE], 0, max_transaction, cc, 1);
                    }
                    else
                    {
                        row[PRICE] = new ratio_value_data(item[PRICE], 0, max_transaction, cc, 0);
                    }
                }
                else
                {
                    // Rows without a label still get a coloured, empty PRICE cell so the colour
                    // converters have a value.
                    row[PRICE] = new ratio_value_data("", 0, max_transaction, cc, 0);
                }


                //替换成进度比例
                row[RATIO] = new ratio_value_data(item[RATIO], Convert.ToDouble(item[BIDDING_RATIO]), max_transaction, null, total_transaction);

            }
            // If the latest price is above pre-close, the pre-close panel is added first, and the
            // latest panel's margin subtracts the pre-close panel's bottom. Otherwise the order is
            // reversed. Half a cell is added so the marker line is centred on its row.
            _firstRightContainer.Children.Clear();
            if (_lastest_price > pre_close)
            {
                _firstRightContainer.Children.Add(this._rightPreCloseStackPanel);
                _firstRightContainer.Children.Add(this._rightLatestPriceStackPanel);
                this._rightPreCloseStackPanel.Margin = new Thickness(0, preCloseMarginTop + this._cellHeight / 2, 0, 0);
                this._rightLatestPriceStackPanel.Margin = new Thickness(0, latestMarginTop + this._cellHeight / 2 - preCloseMarginBottom, 0, 0);
            }
            else
            {
                _firstRightContainer.Children.Add(this._rightLatestPriceStackPanel);
                _firstRightContainer.Children.Add(this._rightPreCloseStackPanel);
                this._rightLatestPriceStackPanel.Margin = new Thickness(0, latestMarginTop + this._cellHeight / 2, 0, 0);
                // When the two prices are equal, latestMarginBottom equals preCloseMarginTop plus
                // the latest panel's height. The margin then comes to minus that height, so the
                // pre-close panel overlaps the latest marker on the same row.
                if (_lastest_price == pre_close)
                {
                    this._rightPreCloseStackPanel.Margin = new Thickness(0, preCloseMarginTop - latestMarginBottom, 0, 0);
                }
                else
                {
                    this._rightPreCloseStackPanel.Margin = new Thickness(0, preCloseMarginTop + this._cellHeight / 2 - latestMarginBottom, 0, 0);
                }
            }
        }
        /// <summary>
        /// 创建真正用于做ui排序的index
        /// </summary>
        /// <param name="totalCount"></param>
        private void CreateIndexDic(int totalCount)
        {
            // Marks about nine evenly spaced indices for price labels, counting down from the last
            // index so the top row is always included. With 20 levels the interval is 2 and the
            // keys are 19, 17, ..., 1. With 5 levels the interval is 1 and every index gets a key.
            // With 0 levels endIndex starts at -1 and nothing is added.
            if (totalCount < 0)
            {
                return;
            }
            var interval = totalCount / 9;
            if (interval == 0)
            {
                interval = 1;
            }
            int endIndex = totalCount - 1;
            while (endIndex >= 0)
            {
                if (!_indexToHeightMap.ContainsKey(endIndex))
                {
                    _indexToHeightMap.Add(endIndex, 0);
                }
                endIndex = endIndex - interval;
            }

        }
        /// <summary>
        /// Builds the static layout of the main grid, the detail block and the averages grid, then
        /// the popup and the right markers. Every brush is set by resource key, so theme changes
        /// apply.
        /// </summary>
        void InitializePage()//页面布局
        {
            this._moreLabelTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            this._moreLabelRectangle.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataRise);
            this._lessLabelTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            this._lessLabelRectangle.SetResourceReference(Rectangle.FillProperty, BrushKeys.DataFall);
            this._latestPriceVolumeTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            this._latestPriceVolumeInTotalTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
            this._buyTransactionTextBlock.SetForegroundKey(BrushKeys.DataRise);
            this._soldTransactionTextBlock.SetForegroundKey(BrushKeys.DataFall);
            //Defination Grd

            ColumnDefinition colDedination1 = new ColumnDefinition { Width = GridLength.Auto };
            ColumnDefinition colDedination2 = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)};
            ColumnDefinition colDedination3 = new ColumnDefinition { Width = GridLength.Auto };

            // Row 0 takes the remaining height, and the three lower rows are fixed at 30 px each.
            RowDefinition rowDedination1 = new RowDefinition();
            RowDefinition rowDedination2 = new RowDefinition { Height = new GridLength(30, GridUnitType.Pixel) };
            RowDefinition rowDedination3 = new RowDefinition { Height = new GridLength(30, GridUnitType.Pixel) };
            RowDefinition rowDedination4 = new RowDefinition { Height = new GridLength(30, GridUnitType.Pixel) };
            _mainGrid.RowDefinitions.Add(rowDedination1);
            _mainGrid.RowDefinitions.Add(rowDedination2);
            _mainGrid.RowDefinitions.Add(rowDedination3);
            _mainGrid.RowDefinitions.Add(rowDedination4);
            _mainGrid.ColumnDefinitions.Add(colDedination1);
            _mainGrid.ColumnDefinitions.Add(colDedination2);
            _mainGrid.ColumnDefinitions.Add(colDedination3);
            
            // borderElement1 wraps the bar grid in column 1 and borderElement2 wraps the right
            // markers in column 2. The left labels go into column 0 without a border.
            Border borderElement1 = new Border();
            borderElement1.SetBorderBrushKey(BrushKeys.L2);
            borderElement1.BorderThickness = new Thickness(1, 0, 0, 1);

            borderElement1.Child=data_grid;
            Border borderElement2 = new Border();
            borderElement2.SetBorderBrushKey(BrushKeys.L2);
            borderElement2.BorderThickness = new Thickness(0, 0, 0, 1);
            borderElement2.Child = _firstRightContainer;
            
            Grid.SetRow(borderElement1, 0);
            Grid.SetColumn(borderElement1, 1);
            Grid.SetRow(_firstLeftContainer, 0);
            Grid.SetColumn(_firstLeftContainer, 0);

            Grid.SetRow(borderElement2, 0);
            Grid.SetColumn(borderElement2, 2);

            Border borderElement3 = new Border();
            borderElement3.SetBorderBrushKey(BrushKeys.L2);
            borderElement3.Child = this._secondGird;
            Grid.SetRow(borderElement3, 1);
            Grid.SetColumn(borderElement3, 0);
            Grid.SetColumnSpan(borderElement3, 3);

            Border borderElement4 = new Border();
            borderElement4.SetBorderBrushKey(BrushKeys.L2);
            borderElement4.BorderThickness = new Thickness(0, 1, 0, 0);
            borderElement4.Child = this._fourGrid;
            Grid.SetRow(borderElement4, 2);
            Grid.SetColumn(borderElement4, 0);
            Grid.SetColumnSpan(borderElement4, 3);

            Border borderElement5 = new Border();
            borderElement5.SetBorderBrushKey(BrushKeys.L2);
            borderElement5.BorderThickness = new Thickness(0, 1, 0, 0);
            borderElement5.Child = this._turnoverWidgetGrid;
            Grid.SetRow(borderElement5, 3);
            Grid.SetColumn(borderElement5, 0);
            Grid.SetColumnSpan(borderElement5, 3);

            _mainGrid.Children.Add(_firstLeftContainer);
            _mainGrid.Children.Add(borderElement2);
            _mainGrid.Children.Add(borderElement1);
            _mainGrid.Children.Add(borderElement3);
            _mainGrid.Children.Add(borderElement5);
            _mainGrid.Children.Add(borderElement4);

            // Detail block: four equal rows in one column, for latest price, volume and share,
            // more-side trades and less-side trades.
            _secondGird.RowDefinitions.Add(new RowDefinition());
            _secondGird.RowDefinitions.Add(new RowDefinition());
            _secondGird.RowDefinitions.Add(new RowDefinition());
            _secondGird.RowDefinitions.Add(new RowDefinition());
            _secondGird.ColumnDefinitions.Add(new ColumnDefinition());
           
            _latestPriceDockPanel.Children.Add(_latestPriceLabel);
            _latestPriceDockPanel.Children.Add(_latestPriceTextBlock);

            _latestPriceVolumeDockPanel.Children.Add(_latestPriceVolumeLabel);
            _latestPriceVolumeDockPanel.Children.Add(_latestPriceVolumeTextBlock);
            _latestPriceVolumeDockPanel.Children.Add(_latestPriceVolumeLabel2);
            _latestPriceVolumeDockPanel.Children.Add(_latestPriceVolumeInTotalTextBlock);


            _latestBuyTransactionDockPanel.Children.Add(_buyTransactionLabel);
            _latestBuyTransactionDockPanel.Children.Add(_buyTransactionTextBlock);

            _latestSoldTransactionDockPanel.Children.Add(_soldTransactionLabel);
            _latestSoldTransactionDockPanel.Children.Add(_soldTransactionTextBlock);

            _secondGird.Children.Add(_latestPriceDockPanel);
            _secondGird.Children.Add(_latestPriceVolumeDockPanel);
            _secondGird.Children.Add(_latestBuyTransactionDockPanel);
            _secondGird.Children.Add(_latestSoldTransactionDockPanel);

            Grid.SetRow(_latestPriceDockPanel, 0);
            Grid.SetColumn(_latestPriceDockPanel, 0);

            Grid.SetRow(_latestPriceVolumeDockPanel, 1);
            Grid.SetColumn(_latestPriceVolumeDockPanel, 0);

            Grid.SetRow(_latestBuyTransactionDockPanel, 2);
            Grid.SetColumn(_latestBuyTransactionDockPanel, 0);

            Grid.SetRow(_latestSoldTransactionDockPanel, 3);
            Grid.SetColumn(_latestSoldTransactionDockPanel, 0);
            // Averages grid. Row 0 holds the two label/value pairs across four columns. Row 1
            // overlays 多 and its percent in column 0, puts the share bar across columns 1 and 2,
            // and overlays 空 and its percent in column 3, using alignment and margins to keep them
            // apart.
            _fourGrid.RowDefinitions.Add(new RowDefinition());
            _fourGrid.RowDefinitions.Add(new RowDefinition());
            _fourGrid.ColumnDefinitions.Add(new ColumnDefinition());
            _fourGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto});
            _fourGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _fourGrid.ColumnDefinitions.Add(new ColumnDefinition());
            StackPanel stackPanel = new StackPanel {Orientation = Orientation.Horizontal,HorizontalAlignment=HorizontalAlignment.Center };
            stackPanel.Children.Add(this._moreLabelRectangle);
            stackPanel.Children.Add( this._lessLabelRectangle); 

            _fourGrid.Children.Add(_moreAveragePrice);
            _fourGrid.Children.Add(_moreAveragePriceTextBlock);
            _fourGrid.Children.Add(_lessAveragePrice);
            _fourGrid.Children.Add(_lessAveragePriceTextBlock);
            _fourGrid.Children.Add(this._moreLabel);
            _fourGrid.Children.Add(this._moreLabelTextBlock);
            _fourGrid.Children.Add(stackPanel);
            _fourGrid.Children.Add(_lessLabelTextBlock);
            _fourGrid.Children.Add(_lessLabel);

            Grid.SetRow(_moreAveragePrice, 0);
            Grid.SetColumn(_moreAveragePrice, 0);

            Grid.SetRow(_moreAveragePriceTextBlock, 0);
            Grid.SetColumn(_moreAveragePriceTextBlock, 1);

            Grid.SetRow(_lessAveragePrice, 0);
            Grid.SetColumn(_lessAveragePrice, 2);

            Grid.SetRow(_lessAveragePriceTextBlock, 0);
            Grid.SetColumn(_lessAveragePriceTextBlock, 3);

            Grid.SetRow(_moreLabel, 1);
            Grid.SetColumn(_moreLabel, 0);

            Grid.SetRow(_moreLabelTextBlock, 1);
            Grid.SetColumn(_moreLabelTextBlock, 0);

            Grid.SetRow(stackPanel, 1);
            Grid.SetColumn(stackPanel, 1);
            Grid.SetColumnSpan(stackPanel, 2);

            Grid.SetRow(_lessLabelTextBlock, 1);
            Grid.SetColumn(_lessLabelTextBlock, 3);

            Grid.SetRow(_lessLabel, 1);
            Grid.SetColumn(_lessLabel, 3);
            InitializePopUpWindow();
            InitializeTopRightContainer();
        }
        /// <summary>
        /// Read-only, headerless grid without grid lines, bound to the table view. Rows are sized
        /// later from the data, and mouse handlers are attached to each row as it loads.
        /// </summary>
        void InitializeDataGrid()
        {
            this.data_grid.SetBackgroundKey(BrushKeys.F1);
            data_grid.BorderThickness = ThickNessHelper.zero;

            data_grid.IsReadOnly = true;

            data_grid.ClipboardCopyMode = DataGridClipboardCopyMode.None;

            data_grid.ItemsSource = data_table.DefaultView;
            data_grid.GridLinesVisibility = DataGridGridLinesVisibility.None;
            data_grid.HeadersVisibility = DataGridHeadersVisibility.None;
            data_grid.RowHeight = 5;
            data_grid.VerticalAlignment = VerticalAlignment.Top;
            data_grid.LoadingRow += DataGrid_LoadingRow;
            data_grid.UnloadingRow += Data_grid_UnloadingRow;
            data_grid.MouseLeave += DataGrid_MouseLeave;
            data_grid.SelectedCellsChanged += Data_grid_SelectedCellsChanged;
        }
        /// <summary>
        /// Detaching on unload pairs with LoadingRow, so a row container that loads again does not
        /// get a second handler.
        /// </summary>
        private void Data_grid_UnloadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.MouseEnter -= Row_MouseEnter;
            e.Row.MouseDoubleClick -= Row_MouseDoubleClick;
        }

        /// <summary>
        /// Keeps the selection to at most one item by clearing it whenever several are selected.
        /// </summary>
        private void Data_grid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if ((sender as DataGrid).SelectedItems.Count > 1)
            {
                data_grid.UnselectAllCells();
            }
        }

        /// <summary>
        /// Leaving the grid closes the hover popup.
        /// </summary>
        private void DataGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            _dataGridRowPopup.IsOpen = false;
        }
        /// <summary>
        /// Builds the popup's five-row detail panel. Rows are assigned with Grid.SetRow, so the
        /// order in which children are added does not change the layout. PlacementMode.Left puts
        /// the popup to the left of its target row.
        /// </summary>
        void InitializePopUpWindow()
        {
            Border border = new Border();
            border.BorderThickness = new Thickness(1);
            border.SetBorderBrushKey(BrushKeys.L3);
            border.SetBackgroundKey(BrushKeys.F1);
            Grid mybutton_stackpanel = new Grid { Opacity = 0.9, Margin = new Thickness(7, 5, 7, 3) };
            mybutton_stackpanel.RowDefinitions.Add(new RowDefinition());
            mybutton_stackpanel.RowDefinitions.Add(new RowDefinition());
            mybutton_stackpanel.RowDefinitions.Add(new RowDefinition());
            mybutton_stackpanel.RowDefinitions.Add(new RowDefinition());
            mybutton_stackpanel.RowDefinitions.Add(new RowDefinition());
            mybutton_stackpanel.ColumnDefinitions.Add(new ColumnDefinition());
            
            _popUpLatestPriceDockPanel.Children.Add(_popUpLatestPriceLabel);
            _popUpLatestPriceDockPanel.Children.Add(_popUpLatestPriceTextBlock);

            _popUpLatestPriceVolumeDockPanel.Children.Add(_popUpLatestPriceVolumeLabel);
            _popUpLatestPriceVolumeDockPanel.Children.Add(_popUpLatestPriceVolumeTextBlock);

            _popUpLastestPriceVolumeDockePanel2.Children.Add(_popUpLatestPriceVolumeLabel2);
            _popUpLastestPriceVolumeDockePanel2.Children.Add(_popUpLatestPriceVolumeInTotalTextBlock);

            _popUpLatestBuyTransactionDockPanel.Children.Add(_popUpBuyTransactionLabel);
            _popUpLatestBuyTransactionDockPanel.Children.Add(_popUpBuyTransactionTextBlock);

            _popUpLatestSoldTransactionDockPanel.Children.Add(_popUpSoldTransactionLabel);
            _popUpLatestSoldTransactionDockPanel.Children.Add(_popUpSoldTransactionTextBlock);

            Grid.SetRow(_popUpLatestPriceDockPanel, 0);
            Grid.SetColumn(_popUpLatestPriceDockPanel, 0);

            Grid.SetRow(_popUpLatestPriceVolumeDockPanel, 1);
            Grid.SetColumn(_popUpLatestPriceVolumeDockPanel, 0);

            Grid.SetRow(_popUpLastestPriceVolumeDockePanel2, 2);
            Grid.SetColumn(_popUpLastestPriceVolumeDockePanel2, 0);

            Grid.SetRow(_popUpLatestBuyTransactionDockPanel, 3);
            Grid.SetColumn(_popUpLatestBuyTransactionDockPanel, 0);

            Grid.SetRow(_popUpLatestSoldTransactionDockPanel, 4);
            Grid.SetColumn(_popUpLatestSoldTransactionDockPanel, 0);

            mybutton_stackpanel.Children.Add(_popUpLatestPriceDockPanel);
            mybutton_stackpanel.Children.Add(_popUpLatestPriceVolumeDockPanel);
            mybutton_stackpanel.Children.Add(_popUpLatestBuyTransactionDockPanel);
            mybutton_stackpanel.Children.Add(_popUpLatestSoldTransactionDockPanel);
            mybutton_stackpanel.Children.Add(_popUpLastestPriceVolumeDockePanel2);
            border.Child = mybutton_stackpanel;
            _dataGridRowPopup.Child = border;
            _dataGridRowPopup.AllowsTransparency = true;
            _dataGridRowPopup.Placement = System.Windows.Controls.Primitives.PlacementMode.Left;
            _dataGridRowPopup.Width = 240;

        }

        /// <summary>
        /// Handlers are attached per row as rows load, so hover and double-click always have the
        /// row that raised them as sender.
        /// </summary>
        void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            e.Row.MouseEnter += Row_MouseEnter;
            e.Row.MouseDoubleClick += Row_MouseDoubleClick;
        }
        /// <summary>
        /// Opens the price-volume distribution page for the clicked level. The row index is
        /// reversed to match list_data_souce. When the Hong Kong check fails, or that page is
        /// already on top of the page stack, the widget restarts its own feed and does not
        /// navigate.
        /// </summary>
        private void Row_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            // The feed is stopped before navigating; it is restarted where the method returns
            // without navigating.
            this.StopDataFeed();

            FrameworkElement high_priceVolumeDistribution = ModuleHost.Product.MainWidget.FindWidgetLayoutByName(PageNames.PriceVolumeDistribution);
            KeyboardElfResultCastArgs args = new KeyboardElfResultCastArgs();

            {
                var data_grid_row = sender as DataGridRow;
                // Row 0 holds the last list entry, so index = Count - row - 1; with 20 levels, row
                // 0 maps to 19.
                args.index = list_data_souce.Count - data_grid_row.GetIndex() - 1;
            }

            // This check reads Helpers._Security rather than this widget's _security. It blocks
            // navigation when IsOneOfHongkong holds and the passport does not pass
            // IsHongkongLevel2.
            if (Helpers._Security.Market.IsOneOfHongkong() && !protocols.CurrentToken.AuthPassport.IsHongkongLevel2())
            {
                this.StartDataFeed();
                e.Handled = true;
                return;
            }
            // With an empty page stack it navigates directly, then sends args to the main window
            // through keyboard_elf_result_cast.
            if (ModuleHost.Product.MainWidget.PageStack.Count == 0)
            {
                BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.button);
                ModuleHost.Product.MainWidget.GotoPage(PageNames.PriceVolumeDistribution, args);
                ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
                e.Handled = true;
                return;
            }
            if (ModuleHost.Product.MainWidget.PageStack[ModuleHost.Product.MainWidget.PageStack.Count - 1] == high_priceVolumeDistribution)
            {
                this.StartDataFeed();
                return;
            }
            BratenorData.add_cur_to_module_op("goto_page", BratenorInputDevice.mouse, BratenorUserInput.button);
            ModuleHost.Product.MainWidget.GotoPage(PageNames.PriceVolumeDistribution, args);
            ConsoleCommands.keyboard_elf_result_cast.command.Execute(args, Application.Current.MainWindow);
            e.Handled = true;
            return;
        }

        /// <summary>
        /// Fills the popup for the hovered level and opens it next to the row. The index is
        /// reversed from the row index and clamped at 0, and an empty list returns with the popup
        /// closed. If the price has no detail entry, the method also returns before reopening, so
        /// the popup stays closed.
        /// </summary>
        private void Row_MouseEnter(object sender, MouseEventArgs e)
        {
            var data_grid_row = (sender as DataGridRow);
            if (data_grid_row != null)
            {
                _dataGridRowPopup.IsOpen = false;

                var index = list_data_souce.Count - data_grid_row.GetIndex() - 1;
                if (index < 0)
                {
                    index = 0;
                }
                if (list_data_souce.Count == 0)
                {
                    return;
                }
                var latestPrice = list_data_souce[index][PRICE];
                this._popUpLatestPriceTextBlock.Text = "  "+latestPrice;
                double value = latestPrice.ValueAsDouble();
                if (double.IsNaN(value))
                {
                    value = pre_close; //数据不存在的话，程序会认为这个点的价格是昨收
                }
                if (value > pre_close)
                {
                    this._popUpLatestPriceTextBlock.SetForegroundKey(BrushKeys.DataRise);
                }
                else if (value < pre_close)
                {
                    this._popUpLatestPriceTextBlock.SetForegroundKey(BrushKeys.DataFall);
                }
                else
                {
                    this._popUpLatestPriceTextBlock.SetForegroundKey(BrushKeys.DataUnchanged);
                }
                // The key is the formatted price string from list_data_souce, the same string that
                // was used as the key in _priceVolumeDetailDic.
                _priceVolumeDetailDic.TryGetValue(latestPrice, out var detail);
                if (detail == null)
                    return;
                this._popUpLatestPriceVolumeTextBlock.Text = detail.TransactionVolume.ToString() + "手";
                this._popUpLatestPriceVolumeTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);

                this._popUpLatestPriceVolumeInTotalTextBlock.Text = (detail.TransactionVolume / total_transaction * 100).ToString("F1") + "%";
                this._popUpLatestPriceVolumeInTotalTextBlock.SetForegroundKey(BrushKeys.DataFieldValue);
                double moreSidePercent, lessSidePercent;
                var total = detail.MoreSideTransactionVolumeCount + detail.LessSideTransactionVolumeCount;
                if (total == 0)
                {
                    moreSidePercent = lessSidePercent = 0;
                }
                else
                {
                    moreSidePercent = detail.MoreSideTransactionVolumeCount / total * 100;
                    lessSidePercent = detail.LessSideTransactionVolumeCount / total * 100;
                }
                this._popUpBuyTransactionTextBlock.Text = $"{detail.MoreSideTransactionVolumeCount}手/{moreSidePercent.ToString("F1")}%  {detail.MoreSideTransationTimes}笔";
                this._popUpBuyTransactionTextBlock.SetForegroundKey(BrushKeys.DataRise);
                this._popUpSoldTransactionTextBlock.Text = $"{detail.LessSideTransactionVolumeCount}手/{lessSidePercent.ToString("F1")}%  {detail.LessSideTransactionTimes}笔";
                this._popUpSoldTransactionTextBlock.SetForegroundKey(BrushKeys.DataFall);
                //默认情况下在行的左侧可以留下足够的空间
                double horizontalOffset = this._firstLeftContainer.RenderSize.Width + 11;//中间分割线宽度是1，下面两个控件相隔10。
                // The negative offset moves the popup further left, past the price label column.
                _dataGridRowPopup.HorizontalOffset = -horizontalOffset;
                _dataGridRowPopup.IsOpen = true;
                _dataGridRowPopup.PlacementTarget = data_grid_row;
            }
        }


        /// <summary>
        /// Creates the PRICE and RATIO columns, both typed ratio_value_data; generating the columns
        /// runs ColumnStyleCustomization for each.
        /// </summary>
        void InitializeDataTable()
        {
            list_caption.Add(PRICE);
            list_caption.Add(RATIO);
            foreach (string v in list_caption)
            {
                DataColumn c = new DataColumn(v, typeof(ratio_value_data));
                data_table.Columns.Add(c);
            }
        }
        /// <summary>
        /// Wraps _mainGrid in a top-bordered UserControl. The constructor calls it before
        /// InitializePage, which fills the same _mainGrid instance afterwards.
        /// </summary>
        public UserControl CreateDefaultLayout()//页面布局
        {
            Border border = new Border();
            border.SetBorderBrushKey(BrushKeys.L2);
            border.BorderThickness = new Thickness(0,1,0,0);
            border.Child = this._mainGrid;
            UserControl userControl = new UserControl();
            userControl.Content = border;
            userControl.SetDefaultFontConfig();
            return userControl;
        }
        /// <summary>
        /// Enables the timer, then refetches. RequestData calls StopDataFeed first, which turns the
        /// timer off again, and RequestVolumeDistributionData turns it back on once data arrives.
        /// </summary>
        public override void StartDataFeed()
        {
            _timer.Enabled = true;
            RequestData();
        }

        /// <summary>
        /// Detaches ItemsSource, clears all rows and reattaches, then drops the latest-price
        /// subscriptions, stops the timer and closes the popup.
        /// </summary>
        public override void StopDataFeed()
        {
            data_grid.ItemsSource = null;
            data_table.Rows.Clear();
            data_grid.ItemsSource = data_table.DefaultView;
            _latestPriceJobs?.Stop();
            _latestPriceJobs.Clear();
            _timer.Enabled = false;
            _dataGridRowPopup.IsOpen = false;
        }

        /// <summary>
        /// Reacts only to two-character market codes. The feed restarts only when the current
        /// security is not null or bad and the code first occurs at the second character of its
        /// market string.
        /// </summary>
        public override void MarketChanged(string market)
        {
            if (market.Length == 2)
            {
                if (!Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
                    this.RestartDataFeed();
            }
        }

    }
}
