/*
 * Starts, shows and signs in to a separate order-entry program, and reports its positions and
 * resting orders to subscribers. The next step depends on FlightCache.flightState: if the program
 * is not started or not signed in, a yes/no prompt leads to LoginFuture; otherwise a window
 * command goes out through WeldalioFutureAPI.Provider. Two static securities are shared state:
 * SendFutureProcessStrMessage sets _currentFutureSecutity and RequestPositionAndResting sets
 * PositonLineSecurity, and LoginFuture reads both into its launch arguments. Call those first if
 * the launched program should open on them. RecivePositionAndResting parses the returned text and
 * raises PositionNotify, then RestingNotify.
 */
using Weldalio.Core;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.IO;
using Weldalio.Core.Protocols;
using Weldalio.DataModel.Business;
using Weldalio.UI.Controls;
using Weldalio.Sdk.Controls;
using Weldalio.Sdk.FuturePro;
using System.Diagnostics;

namespace Weldalio.Sdk
{
    /// <summary>
    /// Static helper that drives the separate order-entry process over the UDP channel in
    /// WeldalioFutureAPI and turns its position and pending-order reports into lists for the
    /// screens.
    /// </summary>
    public class FutureOrderHelper
    {
        /// <summary>
        /// Raised by OpenFutureFuncMenu instead of sending a window command, when the program is
        /// past the not-started and not-signed-in states and the start type is TradeToolBar.
        /// </summary>
        public static event Action OnTradeToolBarVisibleChanged;
        /// <summary>
        /// Static and concurrent, so it is one map for the whole process, holding at most one
        /// DataPushJob for each Security key.
        /// </summary>
        private static ConcurrentDictionary<Security, DataPushJob> _pushJobs = new ConcurrentDictionary<Security, DataPushJob>();

        /// <summary>
        /// Lists 32 quote fields: latest, five levels each of ask price, ask count, bid price and
        /// bid count (21), then 11 daily figures.
        /// </summary>
        private static List<QuoteField> _fieldList = new List<QuoteField>
        {
            QuoteFields.latest,
            QuoteFields.ask_price_1,
            QuoteFields.ask_price_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_count_1,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5,
            QuoteFields.bid_price_1,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_count_1,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5,
            QuoteFields.open,
            QuoteFields.position_increase_daily,
            QuoteFields.upperlim,
            QuoteFields.pre_posistion,
            QuoteFields.lowerlim,
            QuoteFields.position,
            QuoteFields.high,
            QuoteFields.low,
            QuoteFields.transaction_volume_shou,
            QuoteFields.pre_settlement,
            QuoteFields.prev_close
        };

        /// <summary>
        /// Gives a text name to each of the same 32 fields as _fieldList, in the same order, for
        /// example high to "MaxPrice". A field added to one collection must be added to the other
        /// to keep them matched.
        /// </summary>
        private static Dictionary<Field, string> _fieldNameDic = new Dictionary<Field, string>
        {
            { QuoteFields.latest,"LastPrice" },
            { QuoteFields.ask_price_1,"AskPrice1" },
            { QuoteFields.ask_price_2,"AskPrice2" },
            { QuoteFields.ask_price_3,"AskPrice3" },
            { QuoteFields.ask_price_4,"AskPrice4" },
            { QuoteFields.ask_price_5,"AskPrice5" },
            { QuoteFields.ask_count_1,"AskVolume1" },
            { QuoteFields.ask_count_2,"AskVolume2" },
            { QuoteFields.ask_count_3,"AskVolume3" },
            { QuoteFields.ask_count_4,"AskVolume4" },
            { QuoteFields.ask_count_5,"AskVolume5" },
            { QuoteFields.bid_price_1,"BidPrice1" },
            { QuoteFields.bid_price_2,"BidPrice2" },
            { QuoteFields.bid_price_3,"BidPrice3" },
            { QuoteFields.bid_price_4,"BidPrice4" },
            { QuoteFields.bid_price_5,"BidPrice5" },
            { QuoteFields.bid_count_1,"BidVolume1" },
            { QuoteFields.bid_count_2,"BidVolume2" },
            { QuoteFields.bid_count_3,"BidVolume3" },
            { QuoteFields.bid_count_4,"BidVolume4" },
            { QuoteFields.bid_count_5,"BidVolume5" },
            { QuoteFields.open,"OpenPrice" },
            { QuoteFields.position_increase_daily,"PositionInc" },
            { QuoteFields.upperlim,"UpperLimitPrice" },
            { QuoteFields.pre_posistion,"PreOpenInterest" },
            { QuoteFields.lowerlim,"LowerLimitPrice" },
            { QuoteFields.position,"OpenInterest" },
            { QuoteFields.high,"MaxPrice" },
            { QuoteFields.low,"MinPrice" },
            { QuoteFields.transaction_volume_shou,"Volume" },
            { QuoteFields.pre_settlement,"PreSettlementPrice" },
            { QuoteFields.prev_close,"PreClosePrice" }
        };

        /// <summary>
        /// Holds the 16 depth fields of levels 2 to 5. Level 1 and the daily figures in _fieldList
        /// are not in it.
        /// </summary>
        private static List<QuoteField> _noPushFieldList = new List<QuoteField>
        {
            QuoteFields.ask_price_2,
            QuoteFields.ask_price_3,
            QuoteFields.ask_price_4,
            QuoteFields.ask_price_5,
            QuoteFields.ask_count_2,
            QuoteFields.ask_count_3,
            QuoteFields.ask_count_4,
            QuoteFields.ask_count_5,
            QuoteFields.bid_price_2,
            QuoteFields.bid_price_3,
            QuoteFields.bid_price_4,
            QuoteFields.bid_price_5,
            QuoteFields.bid_count_2,
            QuoteFields.bid_count_3,
            QuoteFields.bid_count_4,
            QuoteFields.bid_count_5
        };

        /// <summary>
        /// Brings the order program forward. The action depends on whether its process runs and on
        /// the sign-in state.
        /// </summary>
        public static void ShowFuturewMainWindow()
        {
            // The process name is given without the .exe extension, so it matches the executable
            // that LoginFuture starts.
            Process[] ps = Process.GetProcessesByName("Ctp.App");

            // A state left over from an exited process would otherwise send a window command to a
            // port that nothing reads. Resetting to NotStart makes the switch relaunch instead.
            if (ps == null || ps.Length == 0)
                FlightCache.flightState = FlightState.NotStart;

            // Any FlightState value other than these three sends nothing.
            switch (FlightCache.flightState)
            {
                case FlightState.NotStart:
                    LoginFuture(StartType.TradeMainWindow);
                    break;

                case FlightState.NotLogin:
                    // The window type travels as its integer value in text. The same command shows
                    // or hides the login window.
                    WeldalioFutureAPI.Provider.SendAsync(MsgType.ShowOrHideWindow, ((int)WindowType.Login).ToString());
                    break;

                case FlightState.Logined:
                    WeldalioFutureAPI.Provider.SendAsync(MsgType.ShowOrHideWindow, ((int)WindowType.MainTrade).ToString());
                    break;
            }
        }

        #region 期货下单界面事件
        /// <summary>
        /// When the program is not running or not signed in, the user is asked to sign in first.
        /// Only startType is passed on, and windowType is ignored in that branch. When windowType
        /// is left at None, the else branch sends the integer of None.
        /// </summary>
        public static void OpenFutureFuncMenu(StartType startType, WindowType windowType = WindowType.None)
        {
            if (FlightCache.flightState == FlightState.NotStart || FlightCache.flightState == FlightState.NotLogin)
            {
                var control = new MessageBoxControl("期货账户尚未登录,是否现在登录交易？", message_box_button_type.yes_or_no);
                // Fixed 310 by 170 dialog, centered on the screen.
                var win = new WeldalioWindow(false, false) { Content = control, Width = 310, Height = 170, WindowStartupLocation = WindowStartupLocation.CenterScreen };

                win.Focus();
                // TipWindow_Loaded sets the title and hides the maximize and minimize buttons once
                // the window has loaded.
                win.Loaded += TipWindow_Loaded;

                // ShowDialog blocks until the prompt closes. Only a true result goes on to sign
                // in.
                var result = win.ShowDialog().Value;

                if (result)
                {
                    // The state is read again after the dialog closes, so a state change that
                    // happened while the prompt was open is taken into account.
                    if (FlightCache.flightState == FlightState.NotLogin)//关闭原来的子系统,然后再弹出登录窗口
                        WeldalioFutureAPI.Provider.SendAsync(MsgType.CloseWindow, ((int)WindowType.Login).ToString());//关闭原来的登录窗口                    

                    // startType becomes the LoginType launch argument.
                    LoginFuture(startType);
                }
            }
            else
            {
                if (startType == StartType.TradeToolBar)
                {
                    OnTradeToolBarVisibleChanged?.Invoke();
                    return;
                }

                WeldalioFutureAPI.Provider.SendAsync(MsgType.ShowOrHideWindow, ((int)windowType).ToString());//windowType:ToolBar 0;orderbox 1;priorderBox 2
            }
        }

        /// <summary>
        /// Same prompt as OpenFutureFuncMenu. When signed in, otherMsg is sent unchanged as the
        /// ShowPriceBox payload; otherwise it rides along as the OtherMsg launch argument.
        /// </summary>
        public static void ShowPriceOrderBox(StartType startType, string otherMsg)
        {
            if (FlightCache.flightState == FlightState.NotStart || FlightCache.flightState == FlightState.NotLogin)
            {
                var control = new MessageBoxControl("期货账户尚未登录,是否现在登录交易？", message_box_button_type.yes_or_no);
                var win = new WeldalioWindow(false, false) { Content = control, Width = 310, Height = 170, WindowStartupLocation = WindowStartupLocation.CenterScreen };

                win.Focus();
                win.Loaded += TipWindow_Loaded;

                var result = win.ShowDialog().Value;

                if (result)
                {
                    if (FlightCache.flightState == FlightState.NotLogin)//关闭原来的子系统,然后再弹出登录窗口
                        WeldalioFutureAPI.Provider.SendAsync(MsgType.CloseWindow, ((int)WindowType.Login).ToString());//关闭原来的登录窗口

                    LoginFuture(startType, otherMsg);
                }
            }
            else
            {
                WeldalioFutureAPI.Provider.SendAsync(MsgType.ShowPriceBox, otherMsg);
            }
        }

        /// <summary>
        /// Sent whatever the current state. SendFutureProcessStrMessage calls this before every
        /// code change.
        /// </summary>
        public static void ClosePriceOrder()
        {
            WeldalioFutureAPI.Provider.SendAsync(MsgType.CloseWindow, ((int)WindowType.ForcePriceWindow).ToString());
        }

        /// <summary>
        /// Shared by both sign-in prompts. The handler is attached only to WeldalioWindow
        /// instances, so the casts find one.
        /// </summary>
        private static void TipWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as WeldalioWindow).SetTitleContent("提示信息");

            WeldalioWindow weldalioWin = sender as WeldalioWindow;
            // Indents the title 5 pixels and leaves only the close button.
            weldalioWin.CaptionBar.Title.Margin = new Thickness(5, 0, 0, 0);
            weldalioWin.MaximizeButton.Visibility = Visibility.Collapsed;
            weldalioWin.MinimizeButton.Visibility = Visibility.Collapsed;
        }
        #endregion

        /// <summary>
        /// 登录期货系统
        /// </summary>
        /// <param name="loginType"></param>
        /// <param name="msg"></param>
        private static void LoginFuture(StartType loginType,string msg ="")
        {
            // The executable lives in the futureXiadan folder under the base directory. If it is
            // missing, the method returns silently, so answering yes at the prompt does nothing.
            // The concatenation relies on BaseDirectory ending with a separator.
            var baseDir = AppDomain.CurrentDomain.BaseDirectory + "futureXiadan\\";
            var path = Path.Combine(baseDir, "Ctp.App.exe");

            if (!File.Exists(path))
                return;

            #region 启动子系统进程传参
            var exePath = baseDir + "Ctp.App.exe";
            try
            {
                // Passed as ParentProcessId.
                var processId = System.Diagnostics.Process.GetCurrentProcess().Id;

                string ForeceBillCode = "";

                // Code is filled only for pro-order futures whose code contains none of 7777, 8888
                // or 9999. Otherwise the argument goes out empty as "Code=".
                if (_currentFutureSecutity.Market.IsProOrderFuture()&&!_currentFutureSecutity.Code.ToString().Contains("7777") &&
                    !_currentFutureSecutity.Code.ToString().Contains("8888") && !_currentFutureSecutity.Code.ToString().Contains("9999"))
                    ForeceBillCode = _currentFutureSecutity.Code.ToString();
                
                var wndHwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle; // 行情Hwnd
                // Width and height joined by a comma, for example "1280,800".
                string wndPosition = Application.Current.MainWindow.Width + "," + Application.Current.MainWindow.Height;
                double left = Application.Current.MainWindow.Left;
                double top = Application.Current.MainWindow.Top;
                var wndLocation = new Point
                {
                    X= left,
                    Y= top
                };

                // Space-separated key=value pairs. UdpPort carries the port this client actually
                // bound, which can be above 11000 when that port is taken, so the launched program
                // can address this socket.
                var arguments = string.Format("Command=Normal Code={0} ParentWnd={1} LoginType={2} ParentSize={3} ParentPosition={4} MainTrendCode={5} OtherMsg={6} ParentProcessId={7} UdpPort={8}",
                    ForeceBillCode, wndHwnd.ToInt32()/*client窗口Handle*/, ((int)loginType).ToString(), wndPosition, wndLocation.ToString(), PositonLineSecurity.Code.ToString(),msg,processId/*父进程ID*/,WeldalioFutureAPI.Provider.QuoteClinetPort.ToString());

                // The program reports its sign-in and positions on this link.
                FlightCache.Listen(WeldalioFutureAPI.Provider);
                // Listening is set up before the process starts, so reports it sends right after
                // start-up are not missed.
                Process.Start(exePath, arguments);
            }
            catch (Exception e)
            {
                // Any failure, such as Process.Start failing, reaches the caller, which here is
                // one of the UI entry methods.
                throw e;
            }
            #endregion
        }

        /// <summary>
        /// 请求持仓和挂单数据请求
        /// </summary>
        /// <param name="security"></param>
        public static void RequestPositionAndResting(Security security)
        {
            // Returns before PositonLineSecurity is set, so a security passed while not signed in
            // is not remembered. A valid security is remembered even when the checks below stop
            // the request, and it becomes MainTrendCode at the next launch.
            if (security.IsBad || FlightCache.flightState != FlightState.Logined)
                return;

            PositonLineSecurity = security;

            if (!security.Market.IsProOrderFuture())
                return;

            // These codes are remembered above but never requested.
            if(security.Code.ToString().Contains("7777")|| security.Code.ToString().Contains("8888")|| security.Code.ToString().Contains("9999"))
                return;

            WeldalioFutureAPI.Provider.SendAsync(MsgType.PosRestingRequest, security.Code.ToString());//通知主窗口请求持仓和挂单数据
        }

        /// <summary>
        /// 停止持仓和挂单数据请求
        /// </summary>
        public static void StopPositionAndResting()
        {
            // Uses LinePositionRequest, not PosRestingRequest, with an empty payload.
            WeldalioFutureAPI.Provider.SendAsync(MsgType.LinePositionRequest, "");//请求停止
        }

        /// <summary>
        /// 收到持仓和挂单数据
        /// </summary>
        /// <param name="positionsAndRestings"></param>
        public static void RecivePositionAndResting(string positionsAndRestings, bool foreceClear =false)
        {
            // Expects "positions;restings". foreceClear lets the text through when not signed in.
            // For example, "A1|3|B|3600|-150;CLEAR" raises one position and an empty resting list.
            if (string.IsNullOrWhiteSpace(positionsAndRestings)||(FlightCache.flightState != FlightState.Logined&& !foreceClear))
                return;

            var arr = positionsAndRestings.Split(';');
            // Text with no ';' or with more than one is dropped whole, and neither event fires.
            if (arr == null || arr.Length != 2)//多个，解析
                return;

            // Positions are handled first, so PositionNotify fires before RestingNotify.
            HandlePosition(arr[0]);
            HandleResting(arr[1]);
        }
        
        /// <summary>
        /// 处理持仓数据
        /// </summary>
        /// <param name="positions"></param>
        private static void HandlePosition(string positions)
        {
            // A blank part raises nothing, so subscribers keep their last list. "CLEAR" raises an
            // empty list.
            if (string.IsNullOrWhiteSpace(positions))
                return;

            List<FuturePosition> fps = new List<FuturePosition>();

            if (!positions.Equals("CLEAR"))
            {
                foreach(var item in positions.Split(','))
                {
                    if (string.IsNullOrWhiteSpace(item))
                        continue;

                    // Fields are code, volume, long or short side, open cost and floating profit.
                    // An item without exactly 5 fields is skipped.
                    var infos = item.Split('|');
                    if (infos.Length != 5)
                        continue;

                    FuturePosition fp = new FuturePosition();
                    fp.Code = infos[0];//合约
                    fp.Volumn = infos[1];//数量
                    fp.PosSide = infos[2];//多空
                    double cost;
                    // TryParse uses the current culture and leaves 0 on failure, so the position
                    // is still added with a zero cost rather than skipped.
                    Double.TryParse(infos[3], out cost);
                    fp.Cost = cost;//开仓成本
                    double profitFloat;
                    Double.TryParse(infos[4], out profitFloat);
                    fp.ProfitFloat = profitFloat;
                    fps.Add(fp);
                }
            }
            
            // Raised with the complete list built from this one message, which may be empty.
            _positionNotify?.Invoke(fps);
        }
        
        /// <summary>
        /// 处理挂单数据
        /// </summary>
        /// <param name="restings"></param>
        private static void HandleResting(string restings)
        {
            // Same rules as HandlePosition, but the fields are code, volume, direction, position
            // side and price. A bad price becomes 0.
            if (string.IsNullOrWhiteSpace(restings))
                return;

            List<FutureRestingOrder> fros = new List<FutureRestingOrder>();

            if (!restings.Equals("CLEAR"))
            {
                foreach (var item in restings.Split(','))
                {
                    if (string.IsNullOrWhiteSpace(item))
                        continue;

                    var infos = item.Split('|');
                    if (infos.Length != 5)
                        continue;

                    FutureRestingOrder fro = new FutureRestingOrder();
                    fro.Code = infos[0];
                    fro.Volumn = infos[1];
                    fro.Direction = infos[2];
                    fro.PosSide = infos[3];
                    double price;
                    Double.TryParse(infos[4], out price);
                    fro.Price = price;
                    fros.Add(fro);
                }
            }
            
            _restingNotify?.Invoke(fros);
        }

        private static Security PositonLineSecurity = Security.BadSecurity;
        /// <summary>
        /// Written on every SendFutureProcessStrMessage call, even when not signed in. LoginFuture
        /// reads it for the Code argument.
        /// </summary>
        private static Security _currentFutureSecutity = Security.BadSecurity;

        /// <summary>
        /// Handlers receive the list built by HandlePosition. An empty list means positions were
        /// cleared.
        /// </summary>
        public static event Action<List<FuturePosition>> PositionNotify
        {
            add
            {
                _positionNotify += value;
            }
            remove
            {
                _positionNotify -= value;
            }
        }

        public static event Action<List<FutureRestingOrder>> RestingNotify
        {
            add
            {
                _restingNotify += value;
            }
            remove
            {
                _restingNotify -= value;
            }
        }

        private static event Action<List<FuturePosition>> _positionNotify;
        private static event Action<List<FutureRestingOrder>> _restingNotify;
        private static event Action<bool> _embedNotify;

        /// <summary>
        /// Raised only by FutureEmbedChanged. Nothing is sent to the order program.
        /// </summary>
        public static event Action<bool> EmbedNotify
        {
            add
            {
                _embedNotify += value;
            }
            remove
            {
                _embedNotify -= value;
            }
        }

        public static void FutureEmbedChanged(bool embed)
        {
            _embedNotify?.Invoke(embed);
        }
        
        /// <summary>
        /// 向期货子系统发送商品信息（1、K线添加指标用到此方法、2、切换code发送 
        /// 3、期货行情联动指标窗口和主图时候也会发送商品信息到下单系统 4、子系统打开的情况下，子系统焦点定位到该商品所属行情窗口）
        /// </summary>
        public static void SendFutureProcessStrMessage(Security security, KeyboardElfResultCastArgs _args = null)
        {
            // Recorded before the sign-in check, so a later launch opens on this security.
            _currentFutureSecutity = security;
            if (FlightCache.flightState != FlightState.Logined)
                return;

            // Closes any open price-line order window before focus moves to another code.
            ClosePriceOrder();//关闭之前的价格线下单窗口

            if (security.Market.IsProOrderFuture())
            {
                //主连合约发送合约不发送任何消息,持仓线也不发送
                if (IsForbidOrder(security))
                    return;

                //期货联动指标
                if (_args != null && _args.extra_params != null && _args.extra_params.ContainsKey(FlightCache.Flight))
                    return;

                WeldalioFutureAPI.Provider.SendAsync(MsgType.LocateFutureCode, security.Code.ToString());//在收到端口变更消息的情况下向确定的UDP端口发送消息
            }
        }
        
        /// <summary>
        /// True for codes containing 7777, 8888 or 9999, or ending in LX0 to LX3. For example
        /// "XLX2" gives true and "XLX4" false. RequestPositionAndResting and LoginFuture check only
        /// the three substrings.
        /// </summary>
        public static bool IsForbidOrder(Security security)
        {
            return security.Code.ToString().Contains("7777") || security.Code.ToString().Contains("8888") || security.Code.ToString().Contains("9999") || security.Code.ToString().EndsWith("LX0") ||
                security.Code.ToString().EndsWith("LX1") || security.Code.ToString().EndsWith("LX2") || security.Code.ToString().EndsWith("LX3");
        }
    }

}
