/*
 * Shows a deep order book for one security: sell levels over buy levels, laid out in several
 * columns that scroll sideways, with weighted average sell and buy panels on the left. A data feed
 * runs as a chain. StartDataFeed sends a realtime request, and its reply sets the previous close,
 * fills the left panels and the caption, then requests the level list. That reply goes to the
 * cache and starts two subscriptions. The cache raises events that are posted to the UI thread to
 * refresh the rows. Resizing rebuilds the grid, and the scroll bar value decides which level each
 * row shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;

using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Weldalio.Sdk.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

using Weldalio.Sdk.Quotes;
using RealtimeReplyData = Weldalio.Sdk.Quotes.RealtimeReplyData;
using Weldalio.Core;
using web_windows_show = Weldalio.Common.web_windows_show;
using ReplyData = Weldalio.Sdk.ReplyData;
using Weldalio.UI.Controls;

//**********************************************模块化代码**********************************************/
namespace Module.FiveHundredPrice
{ 
    /// <summary>
    /// Widget that the host sets a security on through ISecuritySettable. Layout is built on
    /// resize, and data arrives through the request and subscription chain below.
    /// </summary>
    public class FiveHundredPriceWidget : Widget, ISecuritySettable
    {
        /// <summary>
        /// Minimum width of one column. The column count is the available width divided by this,
        /// with at least one column, so 500 pixels gives 2 columns.
        /// </summary>
        double SigWidth = 240;                                                          // 每个板块宽度
        /// <summary>
        /// Nominal row height used only to count rows. The actual row height is then stretched to
        /// fill the available height.
        /// </summary>
        double RowHeight = 25;                                                          // 行高
        Weldalio.CompositeControl.RankControl DetialControl;                                    // 详细控件
        Point OffestPoint;                                                              // 偏移坐标位置
        /// <summary>
        /// Number of row panels shown: every row of every column except the title row, so 9 rows
        /// and 2 columns give 16.
        /// </summary>
        private int ViewCount;                                                          // 当前可见行数
        /// <summary>
        /// Number of scroll pages needed to show the larger of the sell and buy level lists. It is
        /// pushed into the scroll bar maximum.
        /// </summary>
        private int TitleCount;                                                         // 最大标题数
        /// <summary>
        /// Data rows per column, which is the row count minus the title row. The row count is
        /// forced odd, so this is even and splits equally into sell and buy halves.
        /// </summary>
        private int OneColumnCount;                                                     // 每列行数       
        Requestor PrecolseRequstor;                                                     // 昨收请求
        Requestor FiveRequestor;                                                        // 请求
        Subscriptor FiveSubScribe;                                                      // 订阅
        Subscriptor OtherSubScribe;                                                     // 订阅均价
        /// <summary>
        /// Reference price for colouring in GetBrushKey. It stays 0 until the first realtime reply
        /// carries a previous close.
        /// </summary>
        private double preClose;                                                        // 昨收价
        /// <summary>
        /// Holds the sell and buy level rows. It raises UpdateUIChanged after a full reply and
        /// UpdateUIPushChanged after a push.
        /// </summary>
        FiveHundredCaches cache = new FiveHundredCaches();                              // 缓存五百档数据
        Security _security = Security.BadSecurity;
        // 获取和设置合约
        // The framework casts securities through ISecuritySettable.Security.
        Security ISecuritySettable.Security { get => security; set => security = value; }

        /// <summary>
        /// Setting the same security again does nothing. A new one restarts the feed only while the
        /// widget is visible, and StartDataFeed cancels any previous requests first.
        /// </summary>
        public Security security
        {
            get { return _security; }
            set
            {
                if (_security == value) return;
                _security = value;
                if (IsVisible) StartDataFeed();
            }
        }

        #region UI全局        
        /// <summary>
        /// Model behind the horizontal scroll bar. The bindings below read its visibility, value,
        /// viewport_size and maximum, and value counts pages.
        /// </summary>
        readonly ScrollBarManger Manger = new ScrollBarManger();                        // 滚动条控制
        ScrollBar PanelBar = new ScrollBar();                                           // 模拟一个滚动条
        WrapPanel WTitlePanel = new WrapPanel() { Orientation = Orientation.Horizontal }; // 右侧标题面板
        WrapPanel WPanel = new WrapPanel() { Orientation = Orientation.Vertical };      // 右侧面板
        DockPanel MainDock = new DockPanel();                                           // 主面板
        Canvas DrawCanva = new Canvas();                                                // 画板
        List<UnitPanel> ListPanles = new List<UnitPanel>();                             // 列表panel
        FivePanel LeftBuy = new FivePanel() { IsBuy = true };                           // 加权价格
        FivePanel LeftSell = new FivePanel() { IsBuy = false };                         // 加权价格        
        WindowCaptionBar Bar = new WindowCaptionBar("FiveHundredPrice");                // 标题栏
        DockPanel TitlePanel = new DockPanel();                                        // 标题
        web_windows_show ShowDetial = new web_windows_show();                           // 窗口显示详细
        #endregion

        #region 订阅字段
        /// <summary>
        /// Fields asked for in the level subscription. UpdateUI reads latest and transaction_volume
        /// from each cached row.
        /// </summary>
        List<Field> ScribeFileds = new List<Field>()                                    // 默认订阅字段
        {
            QuoteField.latest,                                                          // 现价
            QuoteField.volclass,                                                        // 量级
            QuoteField.transaction_volume,                                              // 数量
            QuoteField.NOrderHeader_item,                                               // 序号
            QuoteField.index_futures_average                                            // 均价
        };

        // 请求字段
        List<Field> ReqFileds = new List<Field>()                             
        {
            QuoteField.prev_close,
            QuoteField.avg_sell_price,                                                  // 加权卖价        
            QuoteField.all_sell_count,   
            QuoteField.avg_buy_price,                                                   // 加权买价
            QuoteField.all_buy_count,
            QuoteField.security_name,
        };
        #endregion

        // 构造函数中加载设置UI
        public FiveHundredPriceWidget(ViewableModule parent_module) : base(parent_module)
        {
            // The detail control gets SetPosition as a callback, so it can move its window to the
            // point recorded at the last click.
            DetialControl = new Weldalio.CompositeControl.RankControl(SetPosition);
            // UI
            DockPanel Panle2 = new DockPanel();
            // The scroll bar is docked first, so it takes the bottom edge before the title row and
            // the level rows fill the rest.
            Panle2.AddChild(PanelBar, Dock.Bottom);
            Panle2.AddChild(WTitlePanel, Dock.Top);
            Panle2.AddChild(WPanel, Dock.Top);

            // Left column with the weighted sell panel on top and the weighted buy panel below,
            // matching the sell-over-buy order of the grid.
            DockPanel Panle3 = new DockPanel();
            Panle3.AddChild(LeftSell, Dock.Top);
            Panle3.AddChild(LeftBuy, Dock.Bottom);
            LeftSell.SetBackgroundKey("Brush.FlashFall");                               // 设置底色
            LeftBuy.SetBackgroundKey("Brush.FlashRise");
            TitlePanel.AddChild(Bar, Dock.Left);

            DockPanel Panle = new DockPanel();
            Panle.AddChild(Panle3, Dock.Left);
            Panle.AddChild(Panle2, Dock.Left);

            MainDock.AddChild(TitlePanel, Dock.Top);
            MainDock.AddChild(Panle, Dock.Bottom);


            // 数据
            PanelBar.DataContext = Manger;
            PanelBar.Orientation = Orientation.Horizontal;
            PanelBar.SmallChange = 1;

            // 数据绑定
            Binding binding = new Binding("visibility");
            // The bindings take Manger as their source through DataContext, so setting Manger's
            // properties updates the bar.
            PanelBar.SetBinding(ScrollBar.VisibilityProperty, binding);

            binding = new Binding("value");
            // Two-way binding, so a wheel change to Manger.value moves the bar and dragging the
            // bar writes back into Manger.value.
            binding.Mode = BindingMode.TwoWay;
            PanelBar.SetBinding(ScrollBar.ValueProperty, binding);

            binding = new Binding("viewport_size");
            PanelBar.SetBinding(ScrollBar.ViewportSizeProperty, binding);

            binding = new Binding("maximum");
            PanelBar.SetBinding(ScrollBar.MaximumProperty, binding);

            // Each column shows one page, and consecutive columns show consecutive pages starting
            // at the scroll value. With value 2 and three columns, the columns show pages 2, 3 and
            // 4.
            PanelBar.ValueChanged += (sender, e) =>
            {
                // 刷新
                int firstindex = (int)e.NewValue;
                // Both halves are equal because OneColumnCount is even. For example 9 rows give 8
                // data rows, so count = 4 and Rcount = 4.
                int count = OneColumnCount / 2;
                int Rcount = OneColumnCount - count;
                for (int index = 0; index < Manger.viewport_size; ++index)
                {
                    int lo = 1, ro = 0;
                    for (int i = 0; i < OneColumnCount; ++i)
                    {
                        int temp = index * OneColumnCount + i;
                        // Stops filling a column once the row list runs out, in case the list is
                        // shorter than the viewport implies.
                        if (temp >= ListPanles.Count)
                        {
                            break;
                        }
                        if (i < count)
                        {
                            // Sell indices run downward within a column so the highest sell index
                            // sits on top. With count = 4 and firstindex = 0 the sell rows read 3,
                            // 2, 1, 0; with firstindex = 1 they read 7, 6, 5, 4.
                            ListPanles[temp].Index = (firstindex + 1) * count - lo;
                            ListPanles[temp].IsBuy = false;
                            lo++;
                        }
                        else
                        {
                            // Buy indices run upward from the middle. With Rcount = 4 and
                            // firstindex = 1 the buy rows read 4, 5, 6, 7.
                            ListPanles[temp].Index = firstindex * Rcount + ro;
                            ListPanles[temp].IsBuy = true;
                            ro++;
                        }
                    }
                    firstindex++;
                }
                // Re-reads the cache for the new indexes without changing the scroll maximum.
                UpdateUI();
            };

            // 数据缓存模块发送更新请求
            cache.UpdateUIChanged += () =>
            {
                // Cache events are posted to the dispatcher so UI elements are touched only on the
                // widget's thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdateValueUI();
                }));
            };

            // 数据缓存模块发送推送
            cache.UpdateUIPushChanged += () =>
            {
                // Push updates keep the current scroll position. Full replies go through
                // UpdateValueUI, which resets it to the first page.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    UpdatePushValueUI();
                }));
            };

            SizeChanged += this.OnWidgetSizeChange;                                     // 大小改变

            // 滚轮滚动
            PreviewMouseWheel += (sender, e) =>
            {
                // Wheel up (positive delta) goes back one page and wheel down goes forward one,
                // through the two-way bound value.
                Manger.value = e.Delta >= 0 ? Manger.value - 1 : Manger.value + 1;
            };
            MinWidth = 360;
            MinHeight = 150;
        }

        /// <summary>
        /// The canvas sits over the main dock in the same grid cell. Its high z-index keeps the
        /// separator lines drawn by resizing above the rows.
        /// </summary>
        public override WidgetLayout CreateDefaultLayout()
        {
            var layout = new WidgetLayout();
            Grid Grid = new Grid();
            Grid.Children.Add(MainDock);
            Grid.Children.Add(DrawCanva);
            Panel.SetZIndex(DrawCanva, 1000);
            layout.Content = Grid;
            return layout;
        }

        #region dynamicUI
        /// <summary>
        /// Draws a filled rectangle as a line at a canvas position. Negative coordinates are
        /// clamped to 0.
        /// </summary>
        void DrawLine(double height, double width, Point pt)
        {
            Rectangle FristLine;                                                                   // 横线
            FristLine = new Rectangle() { Height = height, Width = width };
            FristLine.SetResourceReference(Shape.FillProperty, "Brush.ContainerBorder");
            FristLine.SetResourceReference(Shape.StrokeProperty, "Brush.ContainerBorder");
            
            DrawCanva.Children.Add(FristLine);
            Canvas.SetLeft(FristLine, Math.Max(0, pt.X));
            Canvas.SetTop(FristLine, Math.Max(0, pt.Y));
        }

        // 设置放大镜
        private void SetPosition(object sender, RoutedEventArgs e)
        {
            ShowDetial.SetPosition(this.OffestPoint);                                                  // 设置偏移位置
        }

        // 大小改变
        private void OnWidgetSizeChange(Object obj, SizeChangedEventArgs e)
        {
            
            // Space left for the grid: the caption height, 1 pixel of border and 14 pixels for the
            // scroll bar are subtracted.
            double height = e.NewSize.Height - TitlePanel.ActualHeight - 1 - 14;                    // 标题与底部 1 ，滚动条14
            double width = e.NewSize.Width - LeftSell.ActualWidth;
            
            // Skips layout while the size is not yet positive, which happens before the widget has
            // been measured.
            if (height <= 0 || width <= 0) return;
            // Row count including the title row. With height 235 this gives 9. A height giving 10
            // is reduced to 9 so the data rows split evenly.
            int rows = (int)(height / RowHeight);                                                  // 加1行卖
            if (rows % 2 == 0) rows--;
            // Columns fill the width equally. With width 500 there are 2 columns of 250 pixels,
            // and the 9 rows stretch to 235 / 9 ≈ 26.1 pixels each.
            int columns = (int)(width / SigWidth) == 0 ? 1 : (int)(width / SigWidth);
            double columnWidth = width / columns;
            double RowHeights = height / rows;

            WTitlePanel.ItemHeight = RowHeights;                                // 设置行高
            WTitlePanel.ItemWidth = columnWidth;                                // 设置行宽
            WPanel.ItemHeight = RowHeights;
            WPanel.ItemWidth = columnWidth;
            // The left sell panel spans the title row plus the sell half. With 9 rows that is (4 +
            // 1) rows, so its lower edge lines up with the sell/buy boundary.
            LeftSell.Height = (rows / 2 + 1) * RowHeights;

            
            ViewCount = rows * columns - columns;                                  // 减去标题栏，只显示rows - columns个
            OneColumnCount = rows - 1;                                              // 每个板块行数 - 加1行卖
            Manger.viewport_size = columns;

            // Title cells and separator lines are rebuilt on every resize. Row panels are kept and
            // reused instead.
            WTitlePanel.Children.Clear();                                                             // 清理控件
            DrawCanva.Children.Clear();

            // 挨着加权价格
            DrawLine(3, width, new Point(LeftSell.ActualWidth, LeftSell.Height + TitlePanel.ActualHeight - 1));

            // 右侧滚动条与标题板块宽度
            for (int index = 0; index < columns; ++index)
            {
                Title titlePanel = new Title();
                WTitlePanel.Children.Add(titlePanel);

                // Vertical separator at the right edge of each column except the last.
                Point pt = new Point((index + 1) * columnWidth + LeftSell.ActualWidth - 1, TitlePanel.ActualHeight + 1);
                if (index != columns - 1)
                    DrawLine(height, 3, pt);
            }

            // Row panels are only ever added. When the view shrinks, the extra panels are
            // collapsed by the visibility loop below rather than removed.
            if (ViewCount > ListPanles.Count)
            {
                Weldalio.Sdk.Helpers.LoopAction(ViewCount - ListPanles.Count, () => {
                    // 序号和价格
                    UnitPanel unit = new UnitPanel();
                    ListPanles.Add(unit);
                    WPanel.Children.Add(unit);

                    unit.DetailLab.PreviewMouseLeftButtonDown += (sender, e1) =>
                    {
                        // Double clicks are marked handled and ignored, so only a single click
                        // opens the detail view.
                        if (e1.ClickCount >= 2)
                        {
                            e1.Handled = true;                                                              // 屏蔽双击事件
                            return;
                        }

                        string tag = unit.IsBuy ? "委买" : "委卖";
                        string flash = unit.IsBuy ? "Brush.FlashRise" : "Brush.FlashFall";
                        // The ellipse position is converted to screen coordinates and shifted
                        // right by its width, so the detail window opens just beside the clicked
                        // row.
                        Point pt = unit.DetaiEllipse.TranslatePoint(new Point(0, 0), this);                 // 转换为自己相对父控件的坐标位置
                        pt = PointToScreen(pt);
                        pt.X += unit.DetaiEllipse.Width;
                        OffestPoint = pt;

                        // 创建放大镜中的控件
                        DetialControl.SetInfo(security, tag, unit.Price, GetBrushKey(unit.Price), flash);
                        // The window is created only when it is not already showing. Otherwise
                        // SetInfo has already refreshed the open control's content for the clicked
                        // price.
                        if (DetialControl.Parent == null || ShowDetial.web_window == null)
                        {
                            ShowDetial.ShowDetialWindow(this, DetialControl, 264, 500, true);
                        }
                    };
                });
            }

            // 设置可见性
            int Count = 0;
            foreach (UnitPanel Pa in ListPanles)
            {
                // The first ViewCount panels are visible and the rest collapsed. UpdateUI relies
                // on visible panels coming before collapsed ones.
                Pa.Visibility = Count < ViewCount ? Visibility.Visible : Visibility.Collapsed;
                Count++;
            }

            // 先卖后买
            int count = OneColumnCount / 2;                                         // 一半为卖      
            int Rcount = OneColumnCount - count;                                    // 另一半为买


            for (int index = 0; index < columns; ++index)
            {
                int lo = 1, ro = 0;
                for (int i = 0; i < OneColumnCount; ++i)
                {
                    int temp = index * OneColumnCount + i;
                    // temp stays below ViewCount, because ViewCount equals columns times
                    // OneColumnCount, and the loop above has grown the list to at least that size.
                    UnitPanel unit = ListPanles[temp];
                    if (i < count)
                    {
                        unit.Index = (index + 1) * count - lo;
                        unit.IsBuy = false;
                        lo++;
                    }
                    else
                    {
                        unit.Index = index * Rcount + ro;
                        unit.IsBuy = true;
                        ro++;
                    }
                }
            }

            Manger.viewport_size = columns;
            // Resets the scroll position to page 0, which matches the indexes just assigned.
            UpdateValueUI();
        }

        // UI显示推送数据
        private void UpdatePushValueUI()
        {
            // Recomputes the page count because a push can add or remove levels. The scroll value
            // is left as it is.
            TitleCount = CalcTitleCount(cache.SellData.Count, cache.BuyData.Count);             // 最大标题数
            Manger.maximum = TitleCount;
            UpdateUI();
        }

        // 更新UI显示
        private void UpdateValueUI()
        {
            TitleCount = CalcTitleCount(cache.SellData.Count, cache.BuyData.Count);             // 最大标题数
            Manger.maximum = TitleCount;
            // After a full reply the view returns to page 0. Through the two-way binding, a
            // changed value re-runs the scroll handler and reassigns the indexes.
            Manger.value = 0;
            UpdateUI();
        }

        // 更新UI
        private void UpdateUI()
        {
            List<Dictionary<Field, FieldValue>> BuyData = cache.BuyData;
            List<Dictionary<Field, FieldValue>> Sellata = cache.SellData;
            foreach (UnitPanel Pa in ListPanles)
            {
                // Collapsed panels all follow the visible ones, so the first collapsed panel ends
                // the walk.
                if (Pa.Visibility == Visibility.Collapsed)
                {
                    return;
                }

                if (Pa.IsBuy)
                {
                    if (Pa.Index < BuyData.Count)
                    {
                        Dictionary<Field, FieldValue> temp = BuyData[Pa.Index];
                        double pric = double.NaN;
                        temp[QuoteField.latest].TryValueAsDouble(out pric);
                        double volume = temp[QuoteField.transaction_volume].ValueAs<double>();
                        // The price colour comes from comparing the price with the previous close.
                        Pa.SetValue(pric, volume, GetBrushKey(pric));
                    }
                    else
                    {
                        Pa.SetValue("--", "--");
                    }
                }
                else
                {
                    if (Pa.Index < Sellata.Count)
                    {
                        Dictionary<Field, FieldValue> temp = Sellata[Pa.Index];
                        double pric = double.NaN;
                        temp[QuoteField.latest].TryValueAsDouble(out pric);
                        double volume = temp[QuoteField.transaction_volume].ValueAs<double>();
                        Pa.SetValue(pric, volume, GetBrushKey(pric));
                    }
                    else
                    {
                        Pa.SetValue("--", "--");
                    }
                }
            }
        }
        #endregion

        #region apiInterface

        /// <summary>
        /// Pages needed for each side, using ceiling division and taking the larger. With 10 sells,
        /// 7 buys and 4 rows per half, sells need 3 pages and buys 2, so the result is 3. It
        /// returns 0 before the first layout, when OneColumnCount is still 0.
        /// </summary>
        private int CalcTitleCount(int sellcount, int buycount)
        {
            int count = OneColumnCount / 2;                                         // 一半为卖      
            int Rcount = OneColumnCount - count;                                    // 另一半为买
            if (Rcount <= 0 || count <= 0) return 0;
            int sellmod = sellcount % count;
            int buymode = buycount % Rcount;
            int sellrow = 0;
            int buyrow = 0;
            if (sellmod == 0) sellrow = sellcount / count;
            else sellrow = sellcount / count + 1;

            if (buymode == 0) buyrow = buycount / Rcount;
            else buyrow = buycount / Rcount + 1;

            if (sellrow <= buyrow) return buyrow;
            return sellrow;
        }

        // 匹配颜色
        private string GetBrushKey(double price)
        {
            string key = "Brush.TextHighlight";
            if (price > preClose)
            {
                key = "Brush.Rise";
            }
            else if (price < preClose)
            {
                key = "Brush.Fall";
            }

            return key;
        }

        // 请求数据
        private void DoRequest()
        {
            var args = new RealtimeRequestArgs(security, ReqFileds);
            PrecolseRequstor = DataService.Current.Provider.SendRequest(args);
            PrecolseRequstor.RequestReplied(OnPrevCloseReply);
        }

        // 请求五百档
        private void DoFiveRequest()
        {
            // Sent only from OnPrevCloseReply, so preClose is normally known before any level row
            // is coloured.
            Level2OrderNRequestArgs args = new Level2OrderNRequestArgs(security);
            FiveRequestor = DataService.Current.Provider.SendRequest(args);
            FiveRequestor.RequestReplied(OnHandleReply);
        }

        // 请求回调
        public void OnHandleReply(Requestor requestor, ReplyData data)
        {
            // The full level list goes to the cache, which raises UpdateUIChanged.
            cache.OnCacheReply(requestor, data);                                                       // 发送数据到缓存模块

            // 请求成功之后订阅
            DoSubScribe();
        }

        // 订阅
        private void DoSubScribe()
        {
            // 订阅委托列
            var fiveargs = new Level2OrderNSubscribeArgs("FiveHundredPrice.sub", security, ScribeFileds);
            // Pushes go to the cache, which raises UpdateUIPushChanged, so the rows refresh
            // without leaving the current page.
            FiveSubScribe = DataService.Current.Provider.SendSubscription(fiveargs);
            FiveSubScribe.SetPushHandler((sender, e) =>
            {
                cache.OnCachePush(sender, e);
            });

            // 订阅均价和，和买卖总量
            var args = new List<Field>()
            {
                QuoteField.avg_sell_price,                                                                              // 加权卖价                
                QuoteField.all_sell_count,
                QuoteField.avg_buy_price,                                                                              // 加权买价
                QuoteField.all_buy_count
            };

            // Second subscription for the weighted average prices and total counts. These feed
            // only the two left panels.
            var args2 = new GenericSubscriptionArgs("FiveHundredPrice.sub_withAllbuy", _security, args);
            OtherSubScribe = DataService.Current.Provider.SendSubscription(args2);
            OtherSubScribe.SetPushHandler((sender, e) =>
            {
                GenericSubscribePushData dt = e as GenericSubscribePushData;
                // Empty pushes are ignored. Only the first row of a push is read.
                if (dt.data.Count <= 0)
                    return;
                Dictionary<Field, FieldValue> vc = dt.data.First();

                double sellprice = vc[QuoteField.avg_sell_price].ValueAs<double>();
                double sellvolume = vc[QuoteField.all_sell_count].ValueAs<double>();
                double buyprice = vc[QuoteField.avg_buy_price].ValueAs<double>();
                double buyvolume = vc[QuoteField.all_buy_count].ValueAs<double>();
                // The combined sell and buy total is passed to both panels along with their own
                // side's volume.
                double allvolume = sellvolume + buyvolume;
                
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    LeftSell.SetData(sellprice, sellvolume, allvolume, GetBrushKey(sellprice));
                    LeftBuy.SetData(buyprice, buyvolume, allvolume, GetBrushKey(buyprice));
                }));
            });
        }

        // 请求数据
        public override void StartDataFeed()
        {
            // Does nothing while hidden or with no valid security. Otherwise it cancels everything
            // from an earlier start before beginning a new chain.
            if (!IsVisible || security.IsBad) return;
            StopDataFeed();                                                         // 防止重复请求
            DoRequest();
        }

        // 停止请求
        public override void StopDataFeed()
        {
            // Cancels and clears all four requests and subscriptions. The null checks make this
            // work before the first start and when it is called twice.
            FiveRequestor?.Cancel();
            FiveRequestor = null;

            FiveSubScribe?.Cancel();
            FiveSubScribe = null;

            PrecolseRequstor?.Cancel();
            PrecolseRequstor = null;

            OtherSubScribe?.Cancel();
            OtherSubScribe = null;
        }

        // 市场发生变化
        public override void MarketChanged(string market)
        {
            // Reacts only to two-character market codes that are found at position 1 of the
            // current security's market text. The cache is reset before the feed restarts.
            if (market.Length == 2 && !_security.IsBad)
            {
                if (_security.Market.ToString().IndexOf(market) == 1)
                {
                    cache.MarketChanged();
                    RestartDataFeed();
                }
            }
        }
        #endregion

        // 处理昨收请求
        private void OnPrevCloseReply(Requestor sender, ReplyData e)
        {
            // An empty reply ends the chain here, so the level request is not sent.
            var reply = e as RealtimeReplyData;
            if (reply.data.Count <= 0)
                return;
            if (reply.data.ContainsKey(security))
            {
                var fieldReplies = reply.data[security];
                // The previous close is updated only when the field is present. Otherwise the last
                // known value stays in use for colouring.
                if (fieldReplies.ContainsKey(QuoteField.prev_close))
                {
                    fieldReplies[QuoteField.prev_close].TryValueAsDouble(out preClose);
                }

                double sellprice = fieldReplies[QuoteField.avg_sell_price].ValueAs<double>();
                double sellvolume = fieldReplies[QuoteField.all_sell_count].ValueAs<double>();
                double buyprice = fieldReplies[QuoteField.avg_buy_price].ValueAs<double>();
                double buyvolume = fieldReplies[QuoteField.all_buy_count].ValueAs<double>();
                string Codename = fieldReplies[QuoteField.security_name].ValueAs<string>();
                double allvolume = sellvolume + buyvolume;

                // 更新UI
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    LeftSell.SetData(sellprice, sellvolume, allvolume, GetBrushKey(sellprice));
                    LeftBuy.SetData(buyprice, buyvolume, allvolume, GetBrushKey(buyprice));
                    // The caption shows the security name followed by its code.
                    string Text = " " + Codename + " " + _security.Code.ToString() + " 完整报价";
                    Bar.SetContent(Text);
                }));
            }

            // 请求五百档
            DoFiveRequest();
        }
    }
}
