/*
 * Shows the full order book for one security as a grid of price cells, with sell levels above a
 * divider and buy levels below it, one column per page, and sell and buy summary panels on the
 * left. A snapshot request fills the previous close, the side averages and totals, and the
 * caption. The 500-level rank reply then goes into a shared cache, and two push subscriptions keep
 * both the rank data and the summaries current. Cache events come back through the dispatcher to
 * UpdateValueUI or UpdatePushValueUI, which set the scroll range and call UpdateUI to paint each
 * visible cell by its Index and IsBuy. WidgetLayout must run on a resize or a font change, because
 * it rebuilds the cell grid and renumbers the cells that UpdateUI reads.
 */
using System;
using System.Data.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Extension;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Datas;
using Weldalio.Sdk.ModuleModel;
using Weldalio.Sdk.Util;
using Weldalio.UI;
using Weldalio.UI.Controls;
using static Weldalio.UI.Theme;
using MouseDir = Weldalio.DataVisualization.MouseWheelDirection;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using Weldalio.Api.Quotes;

namespace Weldalio.Widgets
{
    public class FiveHundredPriceWidget : Widget,Weldalio.Context.ISecuritySettable,Weldalio.UI.IWeekEventFont,Weldalio.Sdk.IBidAskDateReplyed
    {
        #region 字段
        /// <summary>
        /// Minimum width of one price column; WidgetLayout fits as many whole columns of this width
        /// as the space allows, and always at least one.
        /// </summary>
        private double SigWidth = 240;
        /// <summary>
        /// Row height follows the current normal font, so a font change alters how many rows fit
        /// and needs a fresh WidgetLayout.
        /// </summary>
        private double RowHeight {get{ return Weldalio.UI.Theme.Fonts.GetTextHeight(FontKeys.Normal) + 4;}}
        
       
        /// <summary>
        /// 500Price 盘口缓存
        /// </summary>
        FiveHundredCaches cache = new FiveHundredCaches();
        /// <summary>
        /// Stays 0 until DoRequest reads prev_close, so until then GetBrushKey colours every
        /// positive price as rising.
        /// </summary>
        double preClose = 0;//昨收价
        /// <summary>
        /// Scroll state bound by name to PanelBar in the constructor: value is the first visible
        /// column, viewport_size the column count, and maximum the number of columns the data
        /// needs.
        /// </summary>
        private readonly FiveHundredScrollBarManger Manger = new FiveHundredScrollBarManger();
        private ScrollBar PanelBar = new ScrollBar();
        private WrapPanel WTitlePanel = new WrapPanel() { Orientation = Orientation.Horizontal }; 
        private WrapPanel WPanel = new WrapPanel() { Orientation = Orientation.Vertical};
        private DockPanel MainDock = new DockPanel();
        private Canvas DrawCanva = new Canvas();
        /// <summary>
        /// Grows to ViewCount in WidgetLayout but never shrinks; cells beyond ViewCount are hidden
        /// rather than removed.
        /// </summary>
        private List<UnitPanel> ListPanles = new List<UnitPanel>();
        private FivePanel LeftBuy = new FivePanel { IsBuy = true };
        private FivePanel LeftSell = new FivePanel { IsBuy = false };
        private WindowCaptionBar Bar = new WindowCaptionBar("FiveHundredPrice") {FontSize = Weldalio.UI.Theme.Fonts.Bigger};
        private DockPanel TitlePanel = new DockPanel();
        private DataPushJob OtherPushJob;
        private DataPushJob FivePushJob;
        private StackPanel stack_order = new StackPanel();
        private DockPanel RightPanel = new DockPanel();
        /// <summary>
        /// Number of price cells on screen: every row of every column except each column's title
        /// row.
        /// </summary>
        private int ViewCount;//视图总数量
        private int TitleCount;
        /// <summary>
        /// Price rows per column, with the title row excluded; the first half, rounded down, are
        /// sells and the rest are buys.
        /// </summary>
        private int OneColumnCount;
        TextBox tb = new TextBox();
        private Weldalio.Core.Security _security = Weldalio.Core.Security.BadSecurity;

        /// <summary>
        /// Fields for the rank push subscription; ReqFileds below is the one-off snapshot request
        /// made in DoRequest.
        /// </summary>
        private List<QuoteField> ScribeFileds = new List<QuoteField>() { QuoteFields.latest, QuoteFields.full_code, QuoteFields.volclass, QuoteFields.transaction_volume, QuoteFields.NOrderHeader_item, QuoteFields.index_futures_average };
        private List<QuoteField> ReqFileds = new List<QuoteField>() { QuoteFields.prev_close, QuoteFields.avg_sell_price, QuoteFields.all_sell_count, QuoteFields.avg_buy_price, QuoteFields.all_buy_count, QuoteFields.security_name };

        #endregion
        
        public void RefreshBidAskSigns()
        {
            SetBidAskSignPanel();
        }
        private void SetBidAskSignPanel()
        {
            // With no trade point data for today, every sign is cleared so none is left over from
            // an earlier security or day. Otherwise UpdateUI repaints the cells, and
            // SetLabelContent places each sign on its price.
            var handicaps = TradePointManager.instance.GetSecurityTodayDatas(Security);
            if (handicaps == null || handicaps.Count <= 0)
            {
                //设置买卖点标志
                foreach (var item in ListPanles)
                {
                    item.signPanel.Visibility = Visibility.Hidden;
                    item.signPanel.Price = double.NaN;
                    item.signPanel.ToolTip = null;
                    item.signPanel.HandicapData = null;
                }
            }
            else
            {
                UpdateUI();
            }
        }
        #region 公开属性
        
        public Weldalio.Core.Security Security
        {
            get { return _security; }
            set
            {
                // An equal security is ignored, so setting the same one again does not restart the
                // feed.
                if (_security == value)
                {
                    return;
                }
               _security = value;
                // A hidden widget only stores the security; StartDataFeed performs the same
                // visibility check.
                if (IsVisible)
                {
                    StartDataFeed();
                }
            }
        }

        public override bool isLogicSealMember
        {
            // Always false; the setter drops whatever is assigned.
            get { return false; }
            set { }
        }
        #endregion
        #region 构造函数
        
        public FiveHundredPriceWidget(Weldalio.Sdk.ModuleModel.ViewableModule parent_module) : base(parent_module)
        {
            // Layout: a 93-wide left column stacks the sell summary over the buy summary. The
            // right panel holds the scroll bar at the bottom, one title per column at the top, and
            // the price cell grid in between.
            TradeLifecycleBehavior.MixinBidAskNotify(this);
            Child = CreateDefaultLayout();
            WidgetKey = Sdk.ModuleModel.WidgetKeys.FiveHundredPrice;
            RightPanel.AddChild(PanelBar, Dock.Bottom);
            RightPanel.AddChild(WTitlePanel, Dock.Top);
            RightPanel.AddChild(WPanel, Dock.Top);
            var LeftPanel = new DockPanel { Width = 93 };
            LeftPanel.AddChild(LeftSell, Dock.Top);
            LeftPanel.AddChild(LeftBuy, Dock.Bottom);
            LeftSell.SetBackgroundKey(BrushKeys.Green2);
            LeftBuy.SetBackgroundKey(BrushKeys.Red2);
            TitlePanel.AddChild(Bar, Dock.Left);
            var mainPanel = new DockPanel();
            mainPanel.AddChild(LeftPanel, Dock.Left);
            mainPanel.AddChild(RightPanel, Dock.Left);
            mainPanel.AddChild(stack_order, Dock.Left);
            stack_order.Children.Add(tb);
            MainDock.AddChild(TitlePanel, Dock.Top);
            MainDock.AddChild(mainPanel, Dock.Bottom);
            // The bindings below tie the scroll bar to Manger by property name, and Value is
            // two-way so wheel and drag changes both reach Manger.
            PanelBar.DataContext = Manger;
            PanelBar.Orientation = Orientation.Horizontal;
            PanelBar.SmallChange = 1;
            var bind_visible = new Binding("visibility");
            PanelBar.SetBinding(Button.VisibilityProperty, bind_visible);
            var bind_value = new Binding("value") { Mode = BindingMode.TwoWay };
            PanelBar.SetBinding(ScrollBar.ValueProperty, bind_value);
            var bind_viewport_size = new Binding("viewport_size");
            PanelBar.SetBinding(ScrollBar.ViewportSizeProperty, bind_viewport_size);
            var bind_maximum = new Binding("maximum");
            PanelBar.SetBinding(ScrollBar.MaximumProperty, bind_maximum);
            // The scroll value is the index of the first visible column. Each visible column is
            // renumbered from it with the same scheme as in WidgetLayout. For example, with 7 sell
            // rows, value 2 gives the first column sell indexes 20 down to 14 and buy indexes 14
            // to 20.
            PanelBar.ValueChanged += async (sender, e) =>
            {
                int extent_vertical = (int)e.NewValue;
                int count_sell = (OneColumnCount / 2);
                int count_buy = OneColumnCount - count_sell;
                for (int item_index = 0; item_index < Manger.viewport_size; item_index++)
                {
                    int start_index = 1;//卖的
                    int start_index_buy = 0;//买的
                    for (int l = 0; l < OneColumnCount; l++)
                    {
                        int i = item_index * OneColumnCount + l;
                        if (i >= ListPanles.Count)
                        {
                            break;
                        }
                        if (l < count_sell)
                        {
                            ListPanles[i].Index = (extent_vertical + 1) * count_sell - start_index;
                            ListPanles[i].IsBuy = false;
                            ++start_index;
                        }
                        else
                        {
                            ListPanles[i].Index = extent_vertical * count_buy + start_index_buy;
                            ListPanles[i].IsBuy = true;
                            ++start_index_buy;
                        }

                    }
                    extent_vertical++;
                }
                UpdateUI();
            };

            // Cache events are marshalled to the UI thread with Dispatcher.Invoke, which blocks
            // the raising thread until the repaint is done. A full reply resets the scroll
            // position; a push keeps it.
            cache.UpdateUIChanged += () => Dispatcher.Invoke(() => UpdateValueUI());
            cache.UpdateUIPushChanged += () => Dispatcher.Invoke(() => UpdatePushValueUI());//推送

            SizeChanged += this.OnWidgetSizeChange;
            // Wheel down (negative Delta) moves Manger.value one column forward and wheel up moves
            // it one column back. The bound scroll bar then renumbers the cells in its
            // ValueChanged handler.
            PreviewMouseWheel += async (sender, e) =>
            {
                var ps = e.Delta < 0 ? MouseDir.Down : MouseDir.Up;
                if (ps == MouseDir.Up)
                {
                    Manger.value--;
                }
                else
                {
                    Manger.value++;
                }
            };
            MinWidth = 360;
            MinHeight = 150;
        }
        
        public UserControl CreateDefaultLayout()
        {
            var usr = new UserControl();
            usr.SetDefaultFontConfig();
            var grid = new Grid();
            // The canvas sits over the main dock at z-index 1000, so the divider lines drawn into
            // it appear above the cells.
            grid.Children.Add((MainDock));
            grid.Children.Add((DrawCanva));
            Panel.SetZIndex(DrawCanva, 1000);
            usr.Content = grid;
            return usr;
        }
        //画线
        private void DrawLine(double height, double width, Point pt)
        {
            // Draws a filled strip in the L2 brush; callers use height 3 or width 3 to form
            // horizontal or vertical divider lines, and the position is clamped so it never goes
            // negative.
            var rect = new Rectangle() { Height = height, Width = width};
            rect.SetResourceReference(Rectangle.FillProperty, BrushKeys.L2);
            rect.SetResourceReference(Shape.StrokeProperty, BrushKeys.L2);
            DrawCanva.Children.Add(rect);
            Canvas.SetLeft(rect, Math.Max(0, pt.X));
            Canvas.SetTop(rect, Math.Max(0, pt.Y));
        }
        //调整大小自动适应
        private void OnWidgetSizeChange(object obj, SizeChangedEventArgs e)
        {
            // The usable height is the new height less the caption row and a further 15 pixels;
            // the usable width excludes the left summary column.
            var EffectHeight = e.NewSize.Height - TitlePanel.ActualHeight - 1 - 14;
            var EffectWidth = e.NewSize.Width - LeftSell.ActualWidth;
            WidgetLayout(EffectHeight, EffectWidth);
        }
        public void FontSizeChangedEvent(Type managerType, EventArgs e)//子级控件重新设置布局
        {
            // Same sizing as OnWidgetSizeChange but from the current size, because RowHeight
            // depends on the font and the row count must be recomputed.
            var EffectHeight = ActualHeight - TitlePanel.ActualHeight - 1 - 14;
            var EffectWidth = ActualWidth - LeftSell.ActualWidth;
            WidgetLayout(EffectHeight, EffectWidth);
        }
        //小组件布局
        private void WidgetLayout(double EffectHeight, double EffectWidth)
        {
            // A zero or negative area leaves the previous layout in place.
            if (EffectHeight <= 0 || EffectWidth <= 0)
            {
                return;
            }
            // Col here counts rows stacked vertically and is forced odd: one title row plus an
            // even number of price rows split evenly between sells and buys. For example, height
            // 300 and row height 20 give 15 rows, and height 320 gives 16, which is reduced to 15.
            int Col = (int)(EffectHeight / RowHeight);
            if (Col % 2 == 0)
            {
                Col--;
            }
            // Row counts columns across. Width 500 with SigWidth 240 gives 2 columns of 250 each,
            // and anything under 240 still gives 1.
            int Row = (int)(EffectWidth / SigWidth) == 0 ? 1 : (int)(EffectWidth / SigWidth);
            double width = EffectWidth / Row;
            double height = EffectHeight / Col; ;
            WTitlePanel.ItemHeight = height;
            WTitlePanel.ItemWidth = width;
            WPanel.ItemHeight = height;
            WPanel.ItemWidth = width;
            // The sell summary is as tall as the title row plus the sell rows, for example
            // (15/2+1)=8 rows, so its bottom edge lines up with the sell/buy divider.
            LeftSell.Height = ((Col / 2) + 1) * height;
            // With 15 rows and 2 columns: ViewCount = 30-2 = 28 cells, OneColumnCount = 14, split
            // as 7 sells and 7 buys.
            ViewCount = Col * Row - Row;
            OneColumnCount = Col - 1;
            Manger.viewport_size = Row;
            // Titles and lines are rebuilt from scratch each time, because the column count and
            // sizes may have changed.
            WTitlePanel.Children.Clear();
            DrawCanva.Children.Clear();
            //画横线
            DrawLine(3, EffectWidth, new Point(LeftSell.ActualWidth, LeftSell.Height + TitlePanel.ActualHeight - 1));


            //画标题（线）
            for (int i = 0; i < Row; i++)
            {
                var title = new Title();
                WTitlePanel.Children.Add(title);
                // A vertical line is placed at the right edge of each column except the last, so 2
                // columns get one separator.
                var pt = new Point((i + 1) * width + LeftSell.ActualWidth-1, TitlePanel.ActualHeight+1);
                if (i != Row - 1)
                {
                    DrawLine(EffectHeight, 3, pt);
                }
            }
            if (ViewCount > ListPanles.Count)
            {
                Sdk.Helpers.LoopAction(ViewCount - ListPanles.Count, () =>
                {
                    UnitPanel panel = new UnitPanel();
                    ListPanles.Add(panel);
                    WPanel.Children.Add(panel);
                    // The handler captures the cell itself, so it reads the side and price at
                    // click time, after any renumbering by scrolling.
                    panel.DetailLab.PreviewMouseLeftButtonDown += (sender, e1) =>
                    {
                        // The second click of a double-click is swallowed, so only a single click
                        // opens the detail window.
                        if (e1.ClickCount >= 2)//双击无效
                        {
                            e1.Handled = true;
                            return;
                        }
                        var rb = panel.DetailLab.Content as WeldalioRoundButton;
                        // A cell whose round detail button is not visible ignores the click.
                        if (rb != null && rb.Visibility != Visibility.Visible)
                        {
                            return;
                        }
                        var IsBuy = panel.IsBuy;
                        var EntrustClickBgKey = panel.IsBuy ? BrushKeys.Red3 : BrushKeys.Green3;
                        var buyType = IsBuy ? EntrustType.Buy : EntrustType.Sell;
                        //弹出框定位
                        var ellipsePoint = panel.DetaiEllipse.TranslatePoint(new Point(0, 0), this);
                        ellipsePoint = this.PointToScreen(ellipsePoint);
                        ellipsePoint.X += panel.DetaiEllipse.Width;
                        //给CBAS统计数据
                        WeldalioBratenor.Current.SendActionNew(28933, WeldalioBratenor.NoneKey, WeldalioBratenor.LeftButtonDown, new string[] { "个股_盘口_查看完整报价", "L2队列明细" });
                        // Opens the level-2 queue detail for this side and price, using the Red3
                        // brush for buys and Green3 for sells.
                        Level2Window.GetLevel2WindowAndShowDetail(this, Security, buyType, panel.Price, EntrustClickBgKey, ellipsePoint);
                    };
                });
            }
            int index = 0;
            foreach (var item in ListPanles)
            {
                // Only the first ViewCount cells are shown. UpdateUI stops at the first hidden
                // cell, so the visible ones must come first in the list.
                item.Visibility = index < ViewCount ? Visibility.Visible : Visibility.Hidden;
                index++;
            }

            int count_sell = (OneColumnCount / 2);
            int count_buy = OneColumnCount - count_sell;

            // This numbering is the same as in the scroll handler with a scroll value of 0. It
            // starts the view at the first column of levels.
            for (int item_index = 0; item_index < Row; item_index++)
            {
                int start_index = 1;//卖的
                int start_index_buy = 0;//买的
                for (int j = 0; j < OneColumnCount; j++)
                {
                    int i = item_index * OneColumnCount + j;
                    var item = ListPanles[i];
                    if (j < count_sell)
                    {
                        // Sell indexes run downward within a column, so the price nearest the
                        // spread sits next to the divider. With 7 sells, column 0 shows 6 down to
                        // 0 and column 1 shows 13 down to 7.
                        item.Index = (item_index + 1) * count_sell - start_index;
                        item.IsBuy = false;
                        ++start_index;
                    }
                    else
                    {
                        // Buy indexes run upward from the divider. With 7 buys, column 0 shows 0
                        // to 6 and column 1 shows 7 to 13.
                        item.Index = item_index * count_buy + start_index_buy;
                        item.IsBuy = true;
                        ++start_index_buy;
                    }
                }
            }
            // UpdateValueUI then recomputes the scroll maximum for the new rows per column and
            // resets the view to the first column.
            Manger.viewport_size = Row;
            UpdateValueUI();
        }
        /// <summary>
        /// 数据推送结果更新UI
        /// </summary>
        private void UpdateValueUI()
        {
            // Returns early until the cache holds both sides, so a layout pass before any data
            // arrives does not fail.
            if (cache == null || cache.SellData == null || cache.BuyData == null)
            {
                return;
            }
            TitleCount = CalcTitleCount(cache.SellData.Count, cache.BuyData.Count);
            Manger.maximum = TitleCount;//设置最大数量
            // A full snapshot always returns the view to the first column, unlike
            // UpdatePushValueUI.
            Manger.value = 0;
            UpdateUI();
        }
        private void UpdatePushValueUI()
        {
            // Push path: the scroll range is refreshed but the current position is kept, so a push
            // does not jump the user back to the first column.
            TitleCount = CalcTitleCount(cache.SellData.Count, cache.BuyData.Count);
            Manger.maximum = TitleCount;//设置最大数量
            UpdateUI();
        }
        /// <summary>
        /// 数据发生变化
        /// </summary>
        private void UpdateUI()
        {
            Dictionary<Field, FieldValue> buy_data;
            Dictionary<Field, FieldValue> sell_data;
            var BuyList = cache.BuyData;
            var SellList = cache.SellData;
            double buy_latest = 0;
            double sell_latest = 0;
            foreach (var item in ListPanles)
            {
                // Visible cells come first in ListPanles, so the first hidden cell ends the pass.
                if (item.Visibility == Visibility.Hidden)
                {
                    return;
                }
                if (item.IsBuy)
                {
                    // A cell whose Index lies past the end of its side's list shows "--" and loses
                    // its sign. For example, 10 buy levels leave buy indexes 10 and above empty.
                    if (item.Index < BuyList.Count)
                    {
                        double count;
                        buy_data = BuyList[(int)item.Index];
                        buy_data[QuoteFields.latest].TryValueAsDouble(out buy_latest);
                        // A level without a legal volume ends the whole pass, so later cells keep
                        // whatever they showed before.
                        if (!LegalJudge.GetLegalDouble(buy_data, QuoteFields.transaction_volume, out count))
                        {
                            return;
                        }
                        // A buy latest price equal to double.MinValue is shown as NaN in the
                        // neutral C2 brush, with its volume still shown. The sell side does the
                        // same with double.MaxValue.
                        if (buy_latest != double.MinValue)
                        {
                            // Prices are coloured against the previous close and shown with the
                            // security's decimal count; the volume is divided by the market's
                            // shares per unit.
                            item.SetValue(buy_latest, count, GetBrushKey(buy_latest), collection_profile.GetCodeDecimal(Security), (uint)Security.Market.Info.ShareCountPerUnit);
                            // Looks up a buy-side trade point sign for this price; the sell branch
                            // uses "S" with the fall colour.
                            SetLabelContent(item, buy_latest, "B", BrushKeys.DataRise);//设置买卖点标志
                        }
                        else
                        {
                            item.SetValue(double.NaN, count, BrushKeys.C2, collection_profile.GetCodeDecimal(Security), (uint)Security.Market.Info.ShareCountPerUnit);
                        }
                    }
                    else
                    {
                        item.SetValue("--", "--");
                        item.signPanel.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    if (item.Index < SellList.Count)
                    {
                        double count;
                        sell_data = SellList[(int)item.Index];
                        sell_data[QuoteFields.latest].TryValueAsDouble(out sell_latest);
                        if (!LegalJudge.GetLegalDouble(sell_data, QuoteFields.transaction_volume, out count))
                        {
                            return;
                        }
                        if (sell_latest != double.MaxValue)
                        {
                            item.SetValue(sell_latest, count, GetBrushKey(sell_latest), collection_profile.GetCodeDecimal(Security), (uint)Security.Market.Info.ShareCountPerUnit);
                            SetLabelContent(item, sell_latest, "S", BrushKeys.DataFall);//设置买卖点标志
                        }
                        else
                        {
                            item.SetValue(double.NaN, count, BrushKeys.C2, collection_profile.GetCodeDecimal(Security), (uint)Security.Market.Info.ShareCountPerUnit);
                        }
                    }
                    else
                    {
                        item.SetValue("--", "--");
                        item.signPanel.Visibility = Visibility.Hidden;
                    }
                }
            }
        }
        /// <summary>
        /// 设置买卖点
        /// </summary>
        /// <param name="panle"></param>
        /// <param name="price"></param>
        /// <param name="color"></param>
        public void SetLabelContent(UnitPanel panle, double price, string flag, string color)
        {
            var signValue = string.Empty;
            // The sign shows only when the trade point store has an entry for this security, price
            // and side flag. Otherwise it is hidden, with no tooltip and no data attached.
            var handicap = TradePointManager.instance.GetHandicapData(Security, price, flag);
            string tip = null;
            TradeHandicapData handicapData = null;
            Visibility signVisibility = Visibility.Hidden;
            if (handicap != null)
            {
                signVisibility = Visibility.Visible;
                tip = handicap.tooltip;
                handicapData = handicap;
                signValue = handicap.wtsl.ToString();
            }
            panle.signLabel.SetForegroundKey(color);
            panle.signPanel.Visibility = signVisibility;
            panle.signPanel.ToolTip = tip;
            panle.signPanel.HandicapData = handicapData;
            var label = panle.signPanel.GetFirstVisualChild<Label>();
            // The label shows the entry's wtsl value in market units, for example 500 with 100
            // shares per unit shows 5. A market with 0 shares per unit skips the division and
            // leaves the label unchanged.
            if (label != null && Security.Market.Info.ShareCountPerUnit != 0)
            {
                label.Content = signValue.ValueAsDouble() / Security.Market.Info.ShareCountPerUnit;
            }
        }
        //算title
        private int CalcTitleCount(int sellcount, int buycount)
        {
            // Returns how many columns the data fills, which is the larger of the sell and buy
            // column counts. Each side uses ceiling division by its rows per column, for example
            // 30 sells over 7 rows gives 5 and 20 buys over 7 rows gives 3, so the result is 5.
            int count_sell = (OneColumnCount / 2);
            int count_buy = OneColumnCount - count_sell;
            // Fewer than two price rows per column leaves one side with no rows, so 0 is returned
            // instead of dividing by zero.
            if (count_buy <= 0 || count_sell <= 0)
            {
                return 0;
            }
            int sellres = (sellcount % count_sell);
            int buyres = (buycount % count_buy);
            int selltitlecount = 0;
            int buytitlecount = 0;
            selltitlecount = sellres == 0 ? (sellcount / count_sell) : (sellcount / count_sell) + 1;
            buytitlecount = buyres == 0 ? (buycount / count_buy) : (buycount / count_buy) + 1;
            return selltitlecount > buytitlecount ? selltitlecount : buytitlecount;
        }
        private string GetBrushKey(double price)
        {
            string key = BrushKeys.DataUnchanged;
            // A price equal to the previous close, or any price while preClose is still 0 and the
            // price is 0, gets the unchanged colour.
            if (price > preClose)
            {
                key = BrushKeys.DataRise;
            }
            else if (price < preClose)
            {
                key = BrushKeys.DataFall;
            }
            return key;
        }
        #endregion
        #region 数据请求
        async void DoRequest()
        {
            // The snapshot comes first so preClose is set before the rank data is coloured. An
            // empty reply returns before the rank request and the subscriptions.
            var reply = await NewProtocol.DataCenter.RequestRealTimeV2WithCache(new List<Security> { Security }, ReqFileds);
            var res = new RealtimeReplyDataWithCache(reply);
            if (res.Data.Count <= 0)
            {
                return;
            }
            if (res.Data.ContainsKey(Security))
            {
                var securityDatas = res.Data[Security];
                if (securityDatas.ContainsKey(QuoteFields.prev_close))
                {
                    securityDatas[QuoteFields.prev_close].TryValueAsDouble(out preClose);
                }
                double sellPrice;//卖的平均价
                double sellVolume;//卖的数量（合计盘）
                double buyPrice;//买的平均价
                double buyVolume;//买盘的数量（合计盘
                string codeName = null;
                // The summaries and caption update only when all five fields are legal; preClose
                // is taken on its own beforehand.
                if (LegalJudge.GetLegalDouble(securityDatas, QuoteFields.avg_sell_price, out sellPrice)
                    && LegalJudge.GetLegalDouble(securityDatas, QuoteFields.all_sell_count, out sellVolume)
                    && LegalJudge.GetLegalDouble(securityDatas, QuoteFields.avg_buy_price, out buyPrice)
                    && LegalJudge.GetLegalDouble(securityDatas, QuoteFields.all_buy_count, out buyVolume)
                    && LegalJudge.GetLegalString(securityDatas, QuoteFields.security_name, out codeName))
                {
                    var allVolume = sellVolume + buyVolume;
                    Dispatcher.Invoke(()=>
                    {
                        // A bad or null security falls back to 2 decimals.
                        var truePrecision = Weldalio.Core.Security.IsNullOrBad(Security) ? 2 : collection_profile.GetCodeDecimal(Security);
                        LeftSell.SetData(sellPrice, sellVolume, allVolume, GetBrushKey(sellPrice), truePrecision);
                        LeftBuy.SetData(buyPrice, buyVolume, allVolume, GetBrushKey(buyPrice), truePrecision);
                        var title = $" {Languages.GetCurrentLanguageText(codeName)} {Security.Code} {Languages.GetCurrentLanguageText("完整报价")}";
                        Bar.SetContent(title);
                    });
                }
            }
            // Called even when the current security is missing from the reply, so the rank data is
            // still requested.
            DoFiveRequest();
        }
        private async void DoFiveRequest()
        {
            var resp = await NewProtocol.DataCenter.RequestBidAsk500Rank(Security);
            var rsp_v2 = resp;
            // The reply is parsed on the thread pool so a large 500-level payload does not block
            // the caller's context.
            BidAsk500RankReplyData rsp = await Task.Run(() =>
            {
                return new BidAsk500RankReplyData(rsp_v2);
            });
            // The cache is filled before subscribing, so pushes are applied on top of the full
            // reply.
            cache.OnCacheReply(rsp);
            DoSubScribeAsync();
        }
        /// <summary>
        /// 订阅 推送
        /// </summary>
        private void DoSubScribeAsync()
        {
            // Any existing job is stopped before a new one is made, so each kind of subscription
            // exists at most once; a hidden widget ends up with none.
            if (FivePushJob != null)
            {
                FivePushJob.Stop();
                FivePushJob = null;
            }

            if (IsVisible)
            {
                FivePushJob = NewProtocol.DataCenter.SubscribeBidAsk500Rank(_security, ScribeFileds);
                FivePushJob.Pushed += FivePushJob_Pushed;
            }
            List<QuoteField> pushField = new List<QuoteField>() { QuoteFields.avg_sell_price, QuoteFields.all_sell_count, QuoteFields.avg_buy_price, QuoteFields.all_buy_count };
            if (OtherPushJob != null)
            {
                OtherPushJob.Stop();
                OtherPushJob = null;
            }

            if (IsVisible)
            {
                // A separate realtime subscription updates only the four summary fields; the rank
                // push above carries the per-level data.
                OtherPushJob = NewProtocol.DataCenter.SubscribeRealtimeV2(_security, pushField);
                OtherPushJob.Pushed += OtherPushJob_Pushed;
            }
        }
        /// <summary>
        /// 实时推送的处理
        /// </summary>
        private void OtherPushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            var data_response_v2 = data_response as DataResponseV2;
            var changed = data_response_v2.AsPushChanged();
            // Pushes that do not concern the current security are ignored, which covers pushes
            // arriving after a switch.
            if (!changed.ContainsKey(Security))
            {
                return;
            }

            var res = new GenericSubscribePushData(data_response_v2);
            if (res.data.Count <= 0)
            {
                return;
            }
            // Only the first security entry of the push is read.
            var securityDatas = res.data.First();
            double sellPrice;
            double sellVolume;
            double buyPrice;
            double buyVolume;
            double allVolume;
            if (LegalJudge.GetLegalDouble(securityDatas, QuoteFields.avg_sell_price, out sellPrice)
                    && LegalJudge.GetLegalDouble(securityDatas, QuoteFields.all_sell_count, out sellVolume)
                    && LegalJudge.GetLegalDouble(securityDatas, QuoteFields.avg_buy_price, out buyPrice)
                    && LegalJudge.GetLegalDouble(securityDatas, QuoteFields.all_buy_count, out buyVolume))
            {
                allVolume = sellVolume + buyVolume;
                Dispatcher.Invoke(() =>
                {
                    // If the widget has become hidden, both subscriptions are stopped, but this
                    // last update is still painted.
                    if (!this.IsVisible)
                    {
                        StopDataFeed();
                    }
                    var truePrecision = Weldalio.Core.Security.IsNullOrBad(Security) ? 2 : collection_profile.GetCodeDecimal(Security);
                    LeftSell.SetData(sellPrice, sellVolume, allVolume, GetBrushKey(sellPrice), truePrecision);
                    LeftBuy.SetData(buyPrice, buyVolume, allVolume, GetBrushKey(buyPrice), truePrecision);
                });
            }
        }
        private void FivePushJob_Pushed(DataPushJob push_job, DataResponse data_response)
        {
            BidAsk500RankPushData rsp = new BidAsk500RankPushData(data_response as DataResponseV2);
            // The current security is passed along with the push, and the cache's update event
            // then leads to UpdatePushValueUI.
            cache.OnCachePush(rsp,Security);
        }
        #endregion
        #region <<生命周期>>
        public override void StartDataFeed()
        {
            // Needs a visible widget and a valid security. Stopping first keeps a restart from
            // leaving old subscriptions running beside the new ones.
            if (!IsVisible || Weldalio.Core.Security.IsNullOrBad(Security))
            {
                return;
            }
            StopDataFeed();
            DoRequest();
        }
        public override void StopDataFeed()
        {
            if (OtherPushJob != null)
            {
                OtherPushJob.Stop();
                OtherPushJob = null;
            }
            if (FivePushJob != null)
            {
                FivePushJob.Stop();
                FivePushJob = null;
            }
        }

        public override void MarketChanged(string market)
        {
            // Acts only for a two-character market code found at position 1 of the security's
            // market text. For example, text "XAB" matches market "AB" but "ABX" does not. On a
            // match the cache is cleared through MarketChanged and the feed restarts.
            if (market.Length == 2 && !Weldalio.Core.Security.IsNullOrBad(_security) && _security.Market.ToString().IndexOf(market) == 1)
            {
                cache.MarketChanged();
                RestartDataFeed();
            }
        }
        #endregion
    }
}
