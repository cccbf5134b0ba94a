/*
 * Builds a Hong Kong warrant page with three header tabs whose contents are created the first time
 * each tab is checked and then cached in fields for reuse. Two tabs combine an embedded browser
 * page, a security grid and two chart widgets in a split layout, and the third shows only a
 * browser page. The filter tab also draws two rows of ratio bars as polygons. While that tab is
 * visible, the page listens for focus-security changes, requests ratio JSON for the focused
 * security, and redraws the bars and percentage labels. Theme changes are forwarded to callbacks
 * that embedded pages registered by name.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Context;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.WebIntegration;
using Weldalio.UI;
using Weldalio.UI.Controls;
using BlockBarCommand = Weldalio.CompositeControl.BlockBarCommand;
using BlockThirdBar = Weldalio.CompositeControl.BlockThirdBar;
using IBlockSettable = Weldalio.Context.IBlockSettable;
using ModuleGroupContentControl = Weldalio.CompositeControl.ModuleGroupContentControl;

namespace Weldalio.NanoApps.LegacyPages
{
    /// <summary>
    /// 港股二三级页面的窝轮牛熊页面
    /// </summary>
    public class HKWoLunPage : UserControl, INewThemeColorChangedInterface
    {
        /// <summary>
        /// Selects the polygon shape that getPointCollection produces for one side of a ratio bar.
        /// </summary>
        enum ChartType
        {
            /// <summary>
            /// Has a slanted right edge; used for the left bar when both ratios are non-zero.
            /// </summary>
            LeftWithAngle,
            /// <summary>
            /// Has a slanted left edge; used for the right bar, so its slant runs parallel to the
            /// left bar's.
            /// </summary>
            RightWithAngle,
            /// <summary>No angle</summary>
            Rectangle,
            /// <summary>
            /// Is a single point, which gives a polygon with no visible fill; used for a zero
            /// ratio.
            /// </summary>
            None,
        }

        /// <summary>
        /// Tab contents are built on first selection and cached here, so switching back to a tab
        /// reuses the same element instead of building a new one.
        /// </summary>
        FrameworkElement WoLunNiuXiongShaiXuan;// 窝轮牛熊筛选 
        FrameworkElement LunZhengDaShiFenXi; // 轮证大师分析
        FrameworkElement NiuXiongJieHuoFenBu; // 牛熊截获分布
        /// <summary>
        /// These bars and labels are assigned only in MakePercentBarChart and read by UpdateGuGou
        /// and UpdateNiuXiong, so no update may run before the filter tab content exists.
        /// </summary>
        Polygon renGouPercentBar, renGuPercentBar;
        TextBlock renGouPercentNumberTB, renGuPercentNumberTB;
        Polygon niuZhengPercentBar, xiongZhengPercentBar;
        TextBlock niuZhengPercentNumberTB, xiongZhengPercentNumberTB;
        /// <summary>
        /// These rows are shown or collapsed by UpdatePercentBarData, depending on which ratios the
        /// response carries.
        /// </summary>
        StackPanel renGuRenGouPanel;
        StackPanel niuXiongPanel;

        const string NiuXiongJieHuoLink = "http://warrants.example/globalinfo/html/distribution.html#/";
        const string LunZhengDaShiLink = "http://warrants.example/globalinfo/html/analysis.html#/Home";
        const string WoLunNiuXiongLink = "http://warrants.example/globalinfo/html/index.html#/index";

        /// <summary>
        /// Holds the content of whichever tab is checked; NiuXiongThirdBarClick swaps its Child.
        /// </summary>
        readonly Border woLunTabContentsContainer = new Border();
        /// <summary>
        /// Receives the tab header buttons; NiuXiongThirdBarClick scans its children to find the
        /// checked one.
        /// </summary>
        readonly StackPanel woLunTabHeadersContainer = new StackPanel() { Orientation = Orientation.Horizontal };

        public HKWoLunPage()
        {
            // The content here is only the tab frame; each tab's own content is built later in
            // NiuXiongThirdBarClick.
            this.Content = MakeWoLunNiuXiongItemContent();
        }
        private Panel MakeWoLunNiuXiongItemContent()
        {
            // The headers dock above the content container, which fills the rest of the page.
            var dock = MakePanle(woLunTabHeadersContainer, woLunTabContentsContainer);
            var 三级液晶图标 = new BlockThirdBar();
            ((Panel)woLunTabHeadersContainer).SetBackgroundKey(BrushKeys.F3);
            // Every checked-state change of the header buttons goes through NiuXiongThirdBarClick,
            // which fills woLunTabContentsContainer.
            三级液晶图标.RadioChanged += NiuXiongThirdBarClick;
            // The final true argument, together with SetTargetWeldalioThirdTag, makes the filter
            // tab the initial selection.
            三级液晶图标.AddButtonWithNameKey(woLunTabHeadersContainer, HongKongSecondAndThirdPageKeys.WoLunNiuXiongShaiXuan, BlockBarCommand.Default, Blocks.local_securities, true);
            三级液晶图标.AddButtonWithNameKey(woLunTabHeadersContainer, HongKongSecondAndThirdPageKeys.LunZhengDaShiFenXi, BlockBarCommand.Default, Blocks.local_securities);
            三级液晶图标.AddButtonWithNameKey(woLunTabHeadersContainer, HongKongSecondAndThirdPageKeys.NiuXiongJieHuoFenBu, BlockBarCommand.Default, Blocks.local_securities);
            三级液晶图标.SetTargetWeldalioThirdTag(HongKongSecondAndThirdPageKeys.WoLunNiuXiongShaiXuan);
            return dock;
        }

        private FrameworkElement MakeNiuXiongJieHuoFenBu()
        {
            // Uses the same grid setup as the filter tab: the warrant spread board sorted by rise
            // percentage, descending.
            var widget = create_security_grid_by_collection_id(GridBoardTypes.HongKongWarrantSpread, QuoteFields.rise_percentage, SortOrder.Descending);
            ((IBlockSettable)widget).Block = Blocks.local_securities;
            widget.Name = Helpers.TryFindAppStringResource("Product.HongKong.NiuXiongJieHuoFenBu");
            var chartA = Helpers.MakeChartNumber01(ChartGroupBarTypes.wave);
            var chartB = Helpers.MakeChartNumber01(ChartGroupBarTypes.wave);
            // Only the second chart is moved to group Number04; the first keeps whatever group
            // MakeChartNumber01 assigned.
            chartB.CastGroup = WidgetGroups.Number04;

            // Places the browser top-left, the grid bottom-left and the charts stacked on the
            // right; see MakeJieHuoFenBuLayout.
            return new ModuleGroupContentControl(MakeJieHuoFenBuLayout(MakeWebBrowser(NiuXiongJieHuoLink), chartA, chartB, widget));
        }
        /// <summary>
        /// Both children dock to the top, and with LastChildFill the second one (ment) takes all
        /// remaining height, so argument order matters.
        /// </summary>
        private static DockPanel MakePanle(UIElement bar, UIElement ment)
        {
            var panel = new DockPanel()
            {
                LastChildFill = true,
            };
            panel.Margin = new Thickness(0, 0, 0, 0);
            panel.AddChild(bar, Dock.Top);
            panel.AddChild(ment, Dock.Top);
            return panel;
        }

        /// <summary>
        /// Declared async void because it is an event handler; it runs on each focus-security
        /// change while the filter tab is visible.
        /// </summary>
        private async void Helpers_FocusSecurityChanged(Security code)
        {
            await RequestSecurityNiuXiongPercent(code);
        }
        void NiuXiongThirdBarClick(object sender, Weldalio.CompositeControl.BarEventArgs e)
        {
            // Non-tag children are skipped, and only the first checked WeldalioTag is acted on
            // because each branch ends with break.
            foreach (var item in woLunTabHeadersContainer.Children)
            {
                var homeTag = item as WeldalioTag;
                if (homeTag == null)
                    continue;
                if (homeTag.IsChecked == true)
                {
                    if (homeTag.ContentKey == HongKongSecondAndThirdPageKeys.WoLunNiuXiongShaiXuan)
                    {
                        if (WoLunNiuXiongShaiXuan == null)
                        {
                            WoLunNiuXiongShaiXuan = MakeWoLunNiuXiongFilter();
                            // The subscription follows the filter content's visibility: hiding it
                            // removes the handler, and showing it adds the handler back. Removing
                            // before adding keeps at most one subscription even if the visible
                            // event fires more than once.
                            WoLunNiuXiongShaiXuan.IsVisibleChanged += (s, o) =>
                            {
                                if ((bool)o.NewValue == false)
                                {
                                    Helpers.FocusSecurityChanged -= Helpers_FocusSecurityChanged;
                                    return;
                                }
                                Helpers.FocusSecurityChanged -= Helpers_FocusSecurityChanged;
                                Helpers.FocusSecurityChanged += Helpers_FocusSecurityChanged;
                            };
                        }
                        // Setting Child replaces the previous tab's content. If that was the
                        // filter tab, its visibility turns false and the lambda above drops the
                        // focus subscription.
                        woLunTabContentsContainer.Child = WoLunNiuXiongShaiXuan;
                        break;
                    }
                    else if (homeTag.ContentKey == HongKongSecondAndThirdPageKeys.LunZhengDaShiFenXi)
                    {
                        if (LunZhengDaShiFenXi == null)
                        {
                            LunZhengDaShiFenXi = MakeWebBrowser(LunZhengDaShiLink);
                        }
                        woLunTabContentsContainer.Child = LunZhengDaShiFenXi;
                        break;
                    }
                    else if (homeTag.ContentKey == HongKongSecondAndThirdPageKeys.NiuXiongJieHuoFenBu)
                    {
                        if (NiuXiongJieHuoFenBu == null)
                        {
                            NiuXiongJieHuoFenBu = MakeNiuXiongJieHuoFenBu();
                        }
                        woLunTabContentsContainer.Child = NiuXiongJieHuoFenBu;
                        break;
                    }
                    else
                    {
                        // A checked tag with any other ContentKey throws, so each new tab button
                        // needs a matching branch here.
                        throw new NotSupportedException();
                    }
                }
            }
        }
        /// <summary>
        /// Splits the page into left and right columns at a 2:1 star ratio, then halves each column
        /// top and bottom. Example: at 1500 px the left column gets about 1000 px and the right
        /// about 500 px, before the minimum width below applies.
        /// </summary>
        private static RecursiveLayouter MakeJieHuoFenBuLayout(FrameworkElement html, Widget chart1, Widget chart2, UIElement securityGrid)
        {
            var widChartContainer1 = new WidgetContainer();
            widChartContainer1.HideHeader(false);
            widChartContainer1.SetSingleWidget(chart1);
            var widChartContainer2 = new WidgetContainer();
            widChartContainer2.HideHeader(false);
            widChartContainer2.SetSingleWidget(chart2);

            var layout = new RecursiveLayouter();
            var childs = layout.DivideToChilds(Dock.Left, new GridLength(2, GridUnitType.Star), new GridLength(1, GridUnitType.Star));

            var childLeft = childs[0];
            var childRight = childs[1];

            var childLeftHalfs = childLeft.DivideToChildsAverage(Dock.Top);
            var childLeftTop = childLeftHalfs[0];
            var childLeftBottom = childLeftHalfs[1];

            var childRightHalfs = childRight.DivideToChildsAverage(Dock.Top);
            var chilsRightTop = childRightHalfs[0];
            var childRightBottom = childRightHalfs[1];

            // The 500 px minimum goes on the root grid's column definition at index 2, which
            // therefore must exist after DivideToChilds.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;
            childLeftTop.SetContent(html);
            childLeftBottom.SetContent(securityGrid);
            chilsRightTop.SetContent(widChartContainer1);
            childRightBottom.SetContent(widChartContainer2);

            return layout;
        }
        /// <summary>
        /// Builds two rows with the same layout: label, left percentage, both bars in a WrapPanel,
        /// right percentage, label. The left side of each row uses Red6 and the right side Green6.
        /// The bars start with no points, so nothing is drawn until an update arrives.
        /// </summary>
        private Panel MakePercentBarChart() // 牛熊截获比例
        {
            var VhMainPanel = new StackPanel { Orientation = Orientation.Vertical, VerticalAlignment = VerticalAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center };
            this.renGuRenGouPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            var renGouTB = new TextBlock { Text = "认购", VerticalAlignment = VerticalAlignment.Center };
            renGouTB.set_ui_text("RenGou");
            renGouTB.SetForegroundKey(BrushKeys.Red6);
            var renGuTB = new TextBlock { Text = "认沽", VerticalAlignment = VerticalAlignment.Center };
            renGuTB.set_ui_text("RenGu");
            renGuTB.SetForegroundKey(BrushKeys.Green6);

            this.renGouPercentBar = new Polygon() { StrokeThickness = 0, VerticalAlignment = VerticalAlignment.Center };
            this.renGouPercentBar.SetResourceReference(Shape.FillProperty, BrushKeys.Red6);
            this.renGouPercentBar.HorizontalAlignment = HorizontalAlignment.Left;
            // The 4 px left margin matches angleLenght in getPointCollection, leaving a gap as
            // wide as the slant between the two bars.
            this.renGuPercentBar = new Polygon() { StrokeThickness = 0, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
            this.renGuPercentBar.SetResourceReference(Shape.FillProperty, BrushKeys.Green6);
            this.renGuPercentBar.HorizontalAlignment = HorizontalAlignment.Right;
            renGouPercentNumberTB = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            renGouPercentNumberTB.SetForegroundKey(BrushKeys.Red6);
            renGuPercentNumberTB = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            renGuPercentNumberTB.SetForegroundKey(BrushKeys.Green6);
            var secondP = new WrapPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            secondP.Children.Add(this.renGouPercentBar);
            secondP.Children.Add(this.renGuPercentBar);
            this.renGuRenGouPanel.Children.Add(renGouTB);
            this.renGuRenGouPanel.Children.Add(renGouPercentNumberTB);
            this.renGuRenGouPanel.Children.Add(secondP);
            this.renGuRenGouPanel.Children.Add(renGuPercentNumberTB);
            this.renGuRenGouPanel.Children.Add(renGuTB);
            // The 20 px top margin separates the second row from the first.
            this.niuXiongPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 20, 0, 0) };
            var niuTB = new TextBlock { Text = "牛证", VerticalAlignment = VerticalAlignment.Center };
            niuTB.set_ui_text("NiuZheng");
            niuTB.SetForegroundKey(BrushKeys.Red6);
            var xiongTB = new TextBlock { Text = "熊证", VerticalAlignment = VerticalAlignment.Center };
            xiongTB.set_ui_text("XiongZheng");
            xiongTB.SetForegroundKey(BrushKeys.Green6);
            this.niuZhengPercentBar = new Polygon() { StrokeThickness = 0, VerticalAlignment = VerticalAlignment.Center };
            this.niuZhengPercentBar.SetResourceReference(Shape.FillProperty, BrushKeys.Red6);
            this.niuZhengPercentBar.HorizontalAlignment = HorizontalAlignment.Left;
            this.xiongZhengPercentBar = new Polygon() { StrokeThickness = 0, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 0, 0) };
            this.xiongZhengPercentBar.SetResourceReference(Shape.FillProperty, BrushKeys.Green6);
            this.xiongZhengPercentBar.HorizontalAlignment = HorizontalAlignment.Right;
            niuZhengPercentNumberTB = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            niuZhengPercentNumberTB.SetForegroundKey(BrushKeys.Red6);
            xiongZhengPercentNumberTB = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(4, 0, 4, 0) };
            xiongZhengPercentNumberTB.SetForegroundKey(BrushKeys.Green6);
            var secondP1 = new WrapPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
            secondP1.Children.Add(this.niuZhengPercentBar);
            secondP1.Children.Add(this.xiongZhengPercentBar);
            this.niuXiongPanel.Children.Add(niuTB);
            this.niuXiongPanel.Children.Add(niuZhengPercentNumberTB);
            this.niuXiongPanel.Children.Add(secondP1);
            this.niuXiongPanel.Children.Add(xiongZhengPercentNumberTB);
            this.niuXiongPanel.Children.Add(xiongTB);
            VhMainPanel.Children.Add(renGuRenGouPanel);
            VhMainPanel.Children.Add(niuXiongPanel);
            return VhMainPanel;
        }
        private FrameworkElement MakeWoLunNiuXiongFilter()
        {
            DockPanel dock = new DockPanel();
            var webWl = MakeWebBrowser(WoLunNiuXiongLink);
            // The browser has a fixed 350 px width, and the content docked after it fills the
            // remaining width because DockPanel's LastChildFill defaults to true.
            webWl.Width = 350;
            var widget = create_security_grid_by_collection_id(GridBoardTypes.HongKongWarrantSpread, QuoteFields.rise_percentage, SortOrder.Descending);
            ((IBlockSettable)widget).Block = Blocks.local_securities;
            widget.Name = Helpers.TryFindAppStringResource("Product.HongKong.WoLunNiuXiongFilter");
            widget.CastGroup = WidgetGroups.InLayout;
            var chartA = Helpers.MakeChartNumber01(ChartGroupBarTypes.wave);
            var chartB = Helpers.MakeChartNumber01(ChartGroupBarTypes.wave);
            chartB.CastGroup = WidgetGroups.Number04;
            // Creating the percent bars here assigns the bar fields. The focus handler is attached
            // only once this content becomes visible, so it always finds those fields set.
            var layoutPlacementA = MakePercentBarChart();
            layoutPlacementA.SetBackgroundKey(BrushKeys.F1);
            var content = new ModuleGroupContentControl(MakeWoLunFilterLayout(widget, chartA, chartB, layoutPlacementA));
            dock.AddChild(webWl, Dock.Left);
            dock.AddChild(content, Dock.Left);
            return dock;
        }
        private static Widget create_security_grid_by_collection_id(GridBoardTypes type, QuoteField field, SortOrder order)
        {
            // Creates a security grid widget from the module host and sets its board type and
            // default sort; callers vary only the board type, sort field and direction.
            var widget = ModuleHost.CreateWidget(WidgetKeys.SecurityGrid);
            ((IFunctionSettable)widget).weldalio_func = weldalio_function.grid;
            widget.CastGroup = WidgetGroups.InLayout;
            ((IBoardTypeSettable)widget).SetBoardType(GridIdentity.CreateGridIdentity(type, string.Empty));
            ((IBoardTypeSettable)widget).SetDefaultFields(field, order);
            ((IFunctionSettable)widget).weldalio_func = weldalio_function.security_list;
            return widget;
        }
        private static ScrollViewer MakeWebBrowser(string url)
        {
            // Both scrollbars are disabled, so the browser is sized to the viewer rather than
            // scrolling inside it.
            var scrolle = new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Disabled, HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled, Margin = new Thickness(1, 0, 0, 1) };
            var browser = new CefWinformBrowser(DispatchType.JSDispatch) { Url = url };
            browser.SetBackgroundKey(BrushKeys.F1);
            scrolle.Content = browser;
            return scrolle;
        }
        #region 牛熊截获比例
        private async Task RequestSecurityNiuXiongPercent(Security security)
        {
            // Sends the security's Code as a query parameter. This await sits outside the try, so
            // only parsing and drawing failures are logged below.
            var code = await Globals.HttpGetStringAsync(string.Format("http://warrants.example/globalinfo/hk/warrant/stock/ratio?code={0}", security.Code));
            try
            {
                WoLiuNiuXiongPercent data = System.Text.Json.JsonSerializer.Deserialize<WoLiuNiuXiongPercent>(code);
                // Only a response with Code 0 is drawn. Comparing with Helpers._Security drops a
                // reply that arrives after focus has moved to another security, so a slow reply
                // cannot overwrite the bars for the newer one.
                if (data != null && data.Code == 0 && Helpers._Security == security)
                {
                    //计算整个chart本身的最大宽度，用来绘制图形.
                    var chartTotalWidth = 280d;
                    // Ratios are multiplied by this width, so they are treated as fractions: 0.25
                    // gives a 70 px bar.
                    UpdatePercentBarData(data.Data, chartTotalWidth);
                }
            }
            catch (Exception e)
            {
                Logger.Error("RequestSecurityNiuXiongPercentJson解析失败：" + e.Message, true);
            }
        }
        private void UpdatePercentBarData(WoLiuNiuXiongData data, double chartTotalWidth)
        {
            // Both rows are shown when all four ratios exist. Without CowRatio only the first row
            // is shown, and with CowRatio but without CallRatio only the second. Any other mix,
            // such as PutRatio missing with the rest present, leaves the rows as they were.
            if (data.CallRatio.HasValue && data.PutRatio.HasValue && data.CowRatio.HasValue && data.BearRatio.HasValue)
            {
                this.renGuRenGouPanel.Visibility = Visibility.Visible;
                this.niuXiongPanel.Visibility = Visibility.Visible;
                UpdateGuGou(data, chartTotalWidth);
                UpdateNiuXiong(data, chartTotalWidth);
            }
            else if (!data.CowRatio.HasValue) //只存在认股认沽
            {
                this.renGuRenGouPanel.Visibility = Visibility.Visible;
                this.niuXiongPanel.Visibility = Visibility.Collapsed;
                UpdateGuGou(data, chartTotalWidth);
            }
            else if (!data.CallRatio.HasValue) //只存在牛熊
            {
                // Reached only when CowRatio exists; BearRatio is still read with .Value in
                // UpdateNiuXiong.
                this.niuXiongPanel.Visibility = Visibility.Visible;
                this.renGuRenGouPanel.Visibility = Visibility.Collapsed;
                UpdateNiuXiong(data, chartTotalWidth);
            }
        }
        /// <summary>
        /// Draws the second row. A zero on one side gets a single-point polygon, and the other side
        /// gets a plain rectangle because no neighbour needs the slant; otherwise both sides get
        /// parallel slanted edges. Example: CowRatio 0.6 and BearRatio 0.4 at width 280 give bars
        /// of 168 and 112 px, labelled by P2 as about 60.00% and 40.00%.
        /// </summary>
        private void UpdateNiuXiong(WoLiuNiuXiongData data, double chartTotalWidth)
        {

            if (data.CowRatio.Value == 0)//ratio 为零的时候，图形还可以绘制，但是这个时候希望填充颜色消失，
            {
                this.niuZhengPercentBar.Points = getPointCollection(ChartType.None, chartTotalWidth * data.CowRatio.Value);
                this.xiongZhengPercentBar.Points = getPointCollection(ChartType.Rectangle, chartTotalWidth * data.BearRatio.Value);
                this.xiongZhengPercentNumberTB.Text = data.BearRatio.Value.ToString("P2");
                this.niuZhengPercentNumberTB.Text = data.CowRatio.Value.ToString("P2");
            }
            else if (data.BearRatio.Value == 0)
            {
                this.niuZhengPercentBar.Points = getPointCollection(ChartType.Rectangle, chartTotalWidth * data.CowRatio.Value);
                this.xiongZhengPercentBar.Points = getPointCollection(ChartType.None, chartTotalWidth * data.BearRatio.Value);
                this.xiongZhengPercentNumberTB.Text = data.BearRatio.Value.ToString("P2");
                this.niuZhengPercentNumberTB.Text = data.CowRatio.Value.ToString("P2");
            }
            else
            {
                this.niuZhengPercentBar.Points = getPointCollection(ChartType.LeftWithAngle, chartTotalWidth * data.CowRatio.Value);
                this.xiongZhengPercentBar.Points = getPointCollection(ChartType.RightWithAngle, chartTotalWidth * data.BearRatio.Value);
                this.xiongZhengPercentNumberTB.Text = data.BearRatio.Value.ToString("P2");
                this.niuZhengPercentNumberTB.Text = data.CowRatio.Value.ToString("P2");
            }
        }
        /// <summary>
        /// Uses the same logic as UpdateNiuXiong for the first row, with CallRatio on the left and
        /// PutRatio on the right.
        /// </summary>
        private void UpdateGuGou(WoLiuNiuXiongData data, double chartTotalWidth)
        {
            if (data.CallRatio.Value == 0)//ratio 为零的时候，图形还可以绘制，但是这个时候希望填充颜色消失，
            {
                this.renGouPercentBar.Points = getPointCollection(ChartType.None, chartTotalWidth * data.CallRatio.Value);
                this.renGuPercentBar.Points = getPointCollection(ChartType.Rectangle, chartTotalWidth * data.PutRatio.Value);
                this.renGuPercentNumberTB.Text = data.PutRatio.Value.ToString("P2");
                this.renGouPercentNumberTB.Text = data.CallRatio.Value.ToString("P2");
            }
            else if (data.PutRatio.Value == 0)
            {
                this.renGouPercentBar.Points = getPointCollection(ChartType.Rectangle, chartTotalWidth * data.CallRatio.Value);
                this.renGuPercentBar.Points = getPointCollection(ChartType.None, chartTotalWidth * data.PutRatio.Value);
                this.renGuPercentNumberTB.Text = data.PutRatio.Value.ToString("P2");
                this.renGouPercentNumberTB.Text = data.CallRatio.Value.ToString("P2");
            }
            else
            {
                this.renGouPercentBar.Points = getPointCollection(ChartType.LeftWithAngle, chartTotalWidth * data.CallRatio.Value);
                this.renGuPercentBar.Points = getPointCollection(ChartType.RightWithAngle, chartTotalWidth * data.PutRatio.Value);
                this.renGuPercentNumberTB.Text = data.PutRatio.Value.ToString("P2");
                this.renGouPercentNumberTB.Text = data.CallRatio.Value.ToString("P2");
            }


        }
        /// <summary>
        /// Returns the vertices for one bar of the given width, with Height 6 and a slant
        /// angleLenght (4) px wide. Example: LeftWithAngle at width 168 gives
        /// (0,0),(168,0),(164,6),(0,6), and RightWithAngle at width 112 gives
        /// (4,0),(112,0),(112,6),(0,6). Both slanted edges lean the same way, so with the 4 px
        /// margin the two bars read as one split bar.
        /// </summary>
        private static PointCollection getPointCollection(ChartType i, double width, double Height = 6, double angleLenght = 4)
        {
            var pointA = new PointCollection();
            switch (i)
            {
                case ChartType.LeftWithAngle:
                    pointA.Add(new Point(0, 0));
                    pointA.Add(new Point(width, 0));
                    pointA.Add(new Point(width - angleLenght, Height));
                    pointA.Add(new Point(0, Height));
                    break;
                case ChartType.RightWithAngle:
                    pointA.Add(new Point(angleLenght, 0));
                    pointA.Add(new Point(width, 0));
                    pointA.Add(new Point(width, Height));
                    pointA.Add(new Point(0, Height));
                    break;
                case ChartType.Rectangle:
                    pointA.Add(new Point(0, 0));
                    pointA.Add(new Point(width, 0));
                    pointA.Add(new Point(width, Height));
                    pointA.Add(new Point(0, Height));
                    break;
                // A single point renders nothing, which hides the fill for a zero ratio while
                // still assigning a collection.
                case ChartType.None:
                    pointA.Add(new Point(0, 0));
                    break;
            }
            return pointA;
        }
        #endregion
        /// <summary>
        /// The left column is star-sized and takes whatever width remains beside a fixed 500 px
        /// right column. The right column has a fixed 100 px top row for the percent bars and a
        /// star-sized bottom row split evenly between the two charts, while the grid fills the left
        /// column.
        /// </summary>
        private static RecursiveLayouter MakeWoLunFilterLayout(Widget wid, Widget chart1, Widget chart2, UIElement proportChart)
        {
            var widChartContainer1 = new WidgetContainer();
            widChartContainer1.HideHeader(false);
            widChartContainer1.SetSingleWidget(chart1);
            var widChartContainer2 = new WidgetContainer();
            widChartContainer2.HideHeader(false);
            widChartContainer2.SetSingleWidget(chart2);

            var layout = new RecursiveLayouter();
            var childs = layout.DivideToChilds(Dock.Left, new GridLength(100, GridUnitType.Star), new GridLength(500));

            var childLeft = childs[0];
            var childRight = childs[1];

            var childRightTopBottom = childRight.DivideToChilds(Dock.Top, new GridLength(100), new GridLength(1, GridUnitType.Star));
            var childRightTop = childRightTopBottom[0];
            var childRightBottom = childRightTopBottom[1];

            var childRightBottomHalfs = childRightBottom.DivideToChildsAverage(Dock.Left);
            var childRightBottomLeft = childRightBottomHalfs[0];
            var childRightBottomRight = childRightBottomHalfs[1];
            // Applies the same 500 px minimum on column definition index 2 as
            // MakeJieHuoFenBuLayout.
            layout.ActualGrid.ColumnDefinitions[2].MinWidth = 500;
            childLeft.SetContent(wid);
            childRightBottomLeft.SetContent(widChartContainer1);
            childRightBottomRight.SetContent(widChartContainer2);
            childRightTop.SetContent(proportChart);

            return layout;
        }
        /// <summary>
        /// This pushes the current theme name to every page callback registered under
        /// "WeldalioColorChanged". Embedded pages can then restyle to match the terminal theme.
        /// </summary>
        public void HandleThemeColorChanged()
        {
            // Exceptions thrown synchronously while looking up or starting the calls are logged
            // rather than passed to the caller.
            try
            {
                var eventName = "WeldalioColorChanged";
                // The TryGetValue result is discarded. When the name is missing, calls stays null,
                // and the ForEach throws into the catch below.
                _ = cefWebCenter.instance.EventCallbackRegistors.TryGetValue(eventName, out var calls);
                calls.ForEach((call) =>
                {
                    // Null entries are skipped; each call receives Theme.LastThemeName and is not
                    // awaited.
                    if (call != null)
                    {
                        call.ExecuteAsync(Theme.LastThemeName);
                    }
                });
            }
            catch (Exception e)
            {
                Logger.Error("调用网页修改皮肤接口失败" + e.Message, true);

            }
        }
    }
}
