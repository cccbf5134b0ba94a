/*
 * Opens one shared popup that traces a single order. It requests the order's detail reply, parses
 * its JSON part into a BidDataInterface, pushes the figures into a shared TracWindowPanel and
 * places the window beside a given point. ShowTraceWindow drives the flow and calls InitOther,
 * which totals the ticks and then calls GetTip. GetTip fills the panel by whether ISUSHAHT or
 * ISUSZA matches the security. The window, caption TextBlock, content panel and last security are
 * static, so calls reuse one window until its Closed handler drops it and resets the panel.
 */
using BigTradeAnlysis3;
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk;
using Weldalio.Sdk.Misc;
using Weldalio.UI;
using Weldalio.UI.Controls;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Weldalio.Widgets.TradeDetails
{


    public class TraceWindow
    {
        /// <summary>
        /// 成交跟踪弹出框窗口标题栏
        /// </summary>
        static TextBlock _titleText = new TextBlock();
        /// <summary>
        /// 成交跟踪窗口内容
        /// </summary>
        static TracWindowPanel _traceWindowContent = new TracWindowPanel();
        /// <summary>
        /// 成交跟踪窗口
        /// </summary>
        static WeldalioWindow _trackWin;
        /// <summary>
        /// 当前窗口显示的证券
        /// </summary>
        static Security _traceSecurity;

        /// <summary>
        /// 打开成交跟踪窗口
        /// </summary>
        /// <param name="volClass">主订单性质</param>
        /// <param name="orderNumber">订单号</param>
        /// <param name="point">open way</param>
        /// <param name="ownerWindow">The main window</param>
        /// <param name="security">stock and board type</param>
        public static async void ShowTraceWindow(int volClass, int orderNumber, Point point, Window ownerWindow, Security security)//track
        {
            // Securities matching neither ISUSHAHT nor ISUSZA end the call before any request is
            // sent. Null or bad securities are among them, since both helpers return false for
            // those.
            if (!ISUSHAHT(security) && !ISUSZA(security))
                return;
            // A fresh data model is built per call, but the Loaded handler captures the first
            // call's Data and security, so it only describes the order that created the window;
            // the Closed handler reads the security of the latest call.
            BidDataInterface Data = new BidDataInterface();//track DATA
            //取委托明细的实时单子
            var r = new OrderDetailReplyData(await DataCenterExtension.RequsetOrderDetailV3(NewProtocol.DataCenter, security, orderNumber));

            // These are stored before InitOther runs because GetTip, reached from inside
            // InitOther, reads Volclass to pick the order label and colour.
            Data.OrderNumb = orderNumber;
            Data.Volclass = volClass;

            // InitOther fills Data and the shared panel before the window is created or shown, so
            // a new window gets content that already shows this order. If parsing fails, the
            // panels are cleared and the window is still shown.
            await InitOther(r.data, Data, security);
            // The Closed handler may run after several later calls, so it reads this field to
            // reset the layout of the security last shown.
            _traceSecurity = security;
            // Only the first call, or the first after a close, builds the window and attaches its
            // handlers. While the window stays open, later calls just rewrite the title.
            if (_trackWin == null)
            {
                _trackWin = new WeldalioWindow(true, false);
                _trackWin.EnableEscapeQuit();
                _trackWin.ShowActivated = false;
                _trackWin.Content = _traceWindowContent;
                _trackWin.WindowStartupLocation = WindowStartupLocation.Manual;
                _trackWin.Owner = ownerWindow;
                _trackWin.ShowInTaskbar = false;
                _trackWin.HideMaxAndMinBtn();
                _trackWin.Loaded += (sender2, e2) =>
                {
                    if (ISUSHAHT(security))
                    {
                        _titleText.Text = "  成交跟踪";
                        _titleText.SetForegroundKey(BrushKeys.C2);
                    }
                    else if (ISUSZA(security))
                    {
                        string order_color = string.Empty;
                        string order_str = BidDataInterface.GetOrderStr(Data.Volclass, out order_color);
                        // The title shows the order volume in lots: e.g. Volume 25000 with
                        // ShareCountPerUnit 100 gives 250.
                        _titleText.Text = $"  成交跟踪（总{order_str}：{Convert.ToInt32(Data.Volume/(long)security.Market.Info.ShareCountPerUnit*1d)}手）";
                        _titleText.SetForegroundKey(order_color);
                    }
                    _trackWin.CaptionBar.SetContent(_titleText);
                    _trackWin.HideLogoImage();
                    _trackWin.BorderThickness = new Thickness(1);
                    _trackWin.ResizeMode = ResizeMode.NoResize;
                    _trackWin.SizeToContent = SizeToContent.WidthAndHeight;
                };

                _trackWin.Closed += (sender3, e3) =>
                {
                    // Clearing Content detaches the shared panel so it can become the Content of
                    // the next window, since a WPF element can have only one logical parent.
                    _trackWin.Content = null;
                    _trackWin = null;
                    _titleText = new TextBlock();
                    // The panel is reset by the market of the last security shown: a layout
                    // rebuild for ISUSHAHT, or only the tick table cleared for ISUSZA.
                    if (ISUSHAHT(_traceSecurity))
                    {
                        _traceWindowContent.InitLayout();
                    }else if (ISUSZA(_traceSecurity))
                    {
                        _traceWindowContent.table_show.Clear();
                    }
                };
            }
            else {
                // Any exception while building the title is swallowed, so a reused window is still
                // moved and shown with its previous title.
                try { 
                if (ISUSZA(security))
                {
                    string order_color = string.Empty;
                    string order_str = BidDataInterface.GetOrderStr(Data.Volclass, out order_color);
                    _titleText.Text = $"  成交跟踪（总{order_str}：{Convert.ToInt32(Data.Volume/(long)security.Market.Info.ShareCountPerUnit*1d)}手）";
                    _titleText.SetForegroundKey(order_color);
                }
                else if (ISUSHAHT(security))
                {
                    _titleText.Text = "  成交跟踪";
                    _titleText.SetForegroundKey(BrushKeys.C2);
                }
                }catch(Exception)
                {


                }
            }                
            // The point and the screen size are both divided by OS.dpi_scale; e.g. a scale of 1.5
            // turns (1500, 900) into (1000, 600).
            double a = OS.dpi_scale;
            Point _point = new Point(point.X / a, point.Y / a);//DPI charger                 

            double screenWidth = SystemParameters.PrimaryScreenWidth/a;
            double screenHeight = SystemParameters.PrimaryScreenHeight/a;
            // A popup 350 units wide that would cross the right edge is moved to the left of the
            // point. E.g. with scale 1, screen width 1920 and X 1700, the edge reaches 2050, which
            // exceeds 1920, so X becomes 1350.
            if ((_point.X + 350.0 / a) > screenWidth)
            {
                _point.X -= 350.0 / a;
            }
            // A 540-unit-tall popup that would run off the bottom is raised by the overflow plus a
            // 40-unit margin. E.g. with scale 1, screen height 1080 and Y 800, the overflow is
            // 260, so Y becomes 500.
            if ((_point.Y + 540.0 / a) > screenHeight)
            {
                var challge = _point.Y + 540.0 / a - screenHeight;
                _point.Y = _point.Y - challge - 40 / a;
            }

            _trackWin.Left = _point.X;
            _trackWin.Top  = _point.Y;
            _trackWin.Show();
            _trackWin.ShowWithNoFocus();
        }

        /// <summary>
        /// 初始化其他值  成交总笔数之类的  Arch排列
        /// </summary>
        /// <param name="data">委托数据</param>
        /// <param name="Data">生成数据模型</param>
        /// <param name="security">证券信息  股票和市场类型</param>
        private static async Task InitOther(string data, BidDataInterface Data, Security security)
        {
            // Only the last '\0'-separated segment of the reply's last line is parsed as JSON,
            // e.g. "head\nmeta\0{...}" yields "{...}". Text that does not parse falls into the
            // catch below.
            string[] strList = data.Split('\n');
            try { 
            string jsonStr = strList[strList.Length - 1].Split('\0')[strList[strList.Length - 1].Split('\0').Length - 1];
            using (JsonDocument doc = JsonDocument.Parse(jsonStr))
            {
                var root = doc.RootElement;

                // Ticks is required and GetProperty throws when it is absent. Order and Cancel are
                // optional; without them, order volume, price and cancel volume stay zero.
                JsonElement ticks = root.GetProperty("Ticks");//品类和时间
                var temp = 0; //总成交笔数
                var price = 0.0;//委托价格

                if (root.TryGetProperty("Order", out var order))
                {
                    var volume = order.GetProperty("Volume").ToString();
                    temp = BidData.String2Int(volume);
                    var orderPrice = order.GetProperty("Price").ToString();
                    price = Convert.ToDouble(orderPrice); //double

                    long mTime = Convert.ToInt64(order.GetProperty("Time").ToString());
                    Data.Time = converter.to_datetime(mTime);
                }
                var volumeAll = 0;//总成交数量
                int ActiveVolume = 0;
                int PasstiveVolume = 0;
                double ActiveAmount = 0;
                double PasstiveAmount = 0;
                List<DetailStruct> OrderDetailStructList = new List<DetailStruct>();
                double DealTick_Tick_Tick_Value = 0;


                // Each tick adds its volume to volumeAll and its volume times price to the traded
                // value. VolClass 5 also feeds the Active totals and 1 the Passtive ones. E.g.
                // ticks (5, 100 at 10.0), (1, 200 at 10.1) and (3, 50 at 10.0) give ActiveAmount
                // 1000, PasstiveAmount 2020, volumeAll 350 and traded value 3520.
                foreach (var individualTick in ticks.EnumerateArray())
                {
                    DetailStruct oneTickStru = new DetailStruct();

                    var childvol = individualTick.GetProperty("Volume").ToString();
                    oneTickStru.Volume = BidData.String2Int(childvol);
                    volumeAll += oneTickStru.Volume;

                    int ClassName = BidData.String2Int(individualTick.GetProperty("VolClass").ToString());
                    oneTickStru.VolClass = ClassName;
                    var childTime = long.Parse(individualTick.GetProperty("Time").ToString());
                    oneTickStru.Time = converter.to_datetime(childTime);
                    oneTickStru.Price = Convert.ToDouble(individualTick.GetProperty("Price").ToString());

                    if (ClassName == 5)
                    {
                        ActiveVolume += BidData.String2Int(childvol);
                        ActiveAmount += (BidData.String2Int(childvol)) * oneTickStru.Price;
                    }
                    else if (ClassName == 1)
                    {
                        PasstiveVolume += BidData.String2Int(childvol);
                        PasstiveAmount += (BidData.String2Int(childvol)) * oneTickStru.Price;
                    }

                    OrderDetailStructList.Add(oneTickStru);
                    DealTick_Tick_Tick_Value += oneTickStru.Volume * oneTickStru.Price;
                }

                var vol = 0;//撤单量
                if (root.TryGetProperty("Cancel", out var cancel))
                {
                    var vol1 = cancel.GetProperty("Volume").ToString();
                    vol = BidData.String2Int(vol1);
                    var cheTime = cancel.GetProperty("Time").ToString();
                    Data.CheDanTime = converter.to_datetime(long.Parse(cheTime));
                }
                // For a null or bad security the method returns here, so Data and the panel keep
                // their earlier values and GetTip is not called.
                if (Security.IsNullOrBad(security))
                    return;
                // Invoke runs these assignments on the main window's UI thread and waits for them,
                // so GetTip reads a fully filled Data.
                Application.Current.MainWindow.Dispatcher.Invoke(() =>
                {
                    Data.ActiveMoney = ActiveAmount;
                    Data.PasstiveMoney = PasstiveAmount;
                    Data.DealMoney = DealTick_Tick_Tick_Value;
                    Data.Price = price;
                    Data.Volume = temp;
                    Data.Money = price * temp;
                    Data.TickList = OrderDetailStructList;
                    Data.ActiveVolume = ActiveVolume;
                    Data.PasstiveVolume = PasstiveVolume;
                    Data.TicksVolume = volumeAll;
                    Data.CancelVolume = vol;
                });
                await GetTip(Data, security);
            }
            } catch (Exception) { 
                // On failure each child of TrackWrapPanle, cast to TrackPanle, is cleared before
                // the panel shows its request-error state.
                foreach (TrackPanle trp in _traceWindowContent.TrackWrapPanle.Children)
                {
                    trp.ClearData();
                }
                _traceWindowContent.CatchReqException(); //req exception set value
            }
        }

        /// <summary>
        /// 从服务端获取信息填充除数据流外其余控件
        /// </summary>
        /// <param name="Data">共有数据域</param>
        /// <param name="security">可以获取到价格和手数</param>
        private static async Task GetTip(BidDataInterface Data, Security security)
        {
            bool isBuy = Data.isBuy;
            int divider = (int)security.Market.Info.ShareCountPerUnit;
            double prevClose = Convert.ToDouble(Protocols.DataPool.GetValue(security, QuoteFields.prev_close));
            // ISUSHAHT securities show only the Active/Passtive summary and the tick table, while
            // the other blocks are collapsed. level3_show and table_show are not set visible here,
            // so they keep the visibility left by earlier calls.
            if(ISUSHAHT(security))
            {
                _traceWindowContent.TrackWrapPanle.Visibility = Visibility.Collapsed;
                _traceWindowContent.level2_show.Visibility = Visibility.Collapsed;
                _traceWindowContent.last_show.Visibility = Visibility.Collapsed;
                _traceWindowContent.arc_panel.Visibility = Visibility.Collapsed;

                _traceWindowContent.level3_show.SetData(isBuy, CalRealData(Data.ActiveVolume, divider), Data.ActiveMoney,
                   CalRealData(Data.PasstiveVolume, divider), Data.PasstiveMoney);

                _traceWindowContent.table_show.UpdateDataTableUI(divider, Data.isBuy, Data.TickList, prevClose);

            }
            else
            {

                _traceWindowContent.TrackWrapPanle.Visibility = Visibility.Visible;
                _traceWindowContent.level2_show.Visibility = Visibility.Visible;
                _traceWindowContent.level3_show.Visibility = Visibility.Visible;
                _traceWindowContent.last_show.Visibility = Visibility.Visible;
                _traceWindowContent.arc_panel.Visibility = Visibility.Visible;

                double cancelAmount = Data.Price * Data.CancelVolume;//撤单额
                // Queued lots are the part of the order neither traded nor cancelled. E.g. Volume
                // 10000, TicksVolume 3500, CancelVolume 1500 and divider 100 give 50 lots, and
                // AroundAmount is Price × 50 × 100.
                int AroundVolume = Convert.ToInt32(((Data.Volume - Data.TicksVolume - Data.CancelVolume) / divider));//排队手数
                double AroundAmount = Data.Price * AroundVolume * divider;//排队金额

                List<TrackData> dataList = new List<TrackData>();//track data           
                int num = 0;
                string order_color = BrushKeys.C2;
                string order_str = BidDataInterface.GetOrderStr(Data.Volclass, out order_color);//总 or 买? or 卖?
                dataList.Add(new TrackData("总" + order_str, CalRealData(Data.Volume, divider), Data.Money));
                dataList.Add(new TrackData("成交", CalRealData(Data.TicksVolume, divider), Data.DealMoney));//成交量和成交额
                dataList.Add(new TrackData("排队", AroundVolume, AroundAmount));
                dataList.Add(new TrackData("撤单", CalRealData(Data.CancelVolume, divider), cancelAmount));//撤单量和撤单额

                // Children take entries by position along with their index. The wrap panel must
                // therefore hold TrackPanle children in total, traded, queued, cancelled order, at
                // most four of them.
                foreach (TrackPanle trp in _traceWindowContent.TrackWrapPanle.Children)
                {
                    trp.SetData(Data.isBuy, dataList[num], order_color, num);
                    num++;
                }
                // The order block and the cancel block use the same SetData signature. The last
                // argument is true for the order's own figures and false for the cancel figures.
                _traceWindowContent.level2_show.SetData(isBuy, CalRealData(Data.Volume, divider), Data.Time, Data.Price, Data.Money,prevClose, true);
                _traceWindowContent.last_show.SetData(isBuy, CalRealData(Data.CancelVolume, divider), Data.CheDanTime, Data.Price, Data.Price * Data.CancelVolume,prevClose, false);
                //level3 start
                _traceWindowContent.level3_show.SetData(isBuy, CalRealData(Data.ActiveVolume, divider), Data.ActiveMoney,
                    CalRealData(Data.PasstiveVolume, divider), Data.PasstiveMoney);
                //level3 completed
                _traceWindowContent.arc_panel.SetData(AroundVolume, CalRealData(Data.TicksVolume, divider), CalRealData(Data.Volume, divider), CalRealData(Data.CancelVolume, divider), Data.isBuy);
                _traceWindowContent.table_show.UpdateDataTableUI(divider, Data.isBuy, Data.TickList,prevClose);

            }
        }
        /// <summary>
        /// 真实手数求取
        /// </summary>
        /// <param name="volume"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private static int CalRealData(double volume, int index)
        {
            // The value is rounded to the nearest integer, with ties going to the even value: 250
            // over 100 gives 2, and 350 over 100 gives 4. An index of 0 produces infinity or NaN,
            // and Convert then throws OverflowException.
            return Convert.ToInt32(volume / (index * 1.0f));
        }

        /// <summary>
        /// 判断是不是美股
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        public static Boolean ISUSHAHT(Security security)
        {
            // Both market checks return false for a null or bad security, so callers need no
            // separate null check.
            return !Security.IsNullOrBad(security) && security.Market.IsOneOf(Markets.USHA, Markets.USHT);
        }
        public static Boolean ISUSZA(Security security)
        {
            return !Security.IsNullOrBad(security) && security.Market.IsOneOf(Markets.USZA);
        }
    }
}
