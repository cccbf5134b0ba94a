/*
 * Static entry points let a host start the trading login flow, reach its windows and widget, and
 * pass messages into it. StartTradeMain closes any open login or trade main window, then
 * initializes the API controller with the given args. It stores the host's callback as the
 * controller's message receiver, then shows a new login window. The send methods forward messages
 * only while either window is open and otherwise return silently.
 */
using System;
using Flight.FutureTrader;
using Flight.FutureTrader.Interface;
using Flight.API;
using System.Windows.Controls;

namespace Flight.FutureTrader.Interface
{
    public class QuamevikTradeInterface
    {
        /// <summary>
        /// 允许外部脚本调用起动行情期货交易区
        /// </summary>
        public static void StartTradeMain(string[] args, Action<int, string> SendWeldalioMsg)
        {
            // A repeated start closes the earlier session's windows before initializing again.
            if (AppManager.GetInstance().GetOpenedWin<LoginWindow>() != null ||
                AppManager.GetInstance().TradeMainWindow != null)
            {
                AppManager.GetInstance().CloseAll();
            }
            ApiController.Instance.Init(args, ProductType.HQGP);
            ((IDllMessageable)ApiController.Instance).ReceiveDllMsgAction = SendWeldalioMsg;
            UserManger.Current.ProgramArgs = args;
            var win = new LoginWindow(false);
            win.Show();
        }

        public static System.Windows.Window GetCtpLoginWin()
        {
            // Returns null when no login window is open, which the send methods rely on.
            return AppManager.GetInstance().GetOpenedWin<LoginWindow>();
        }

        public static Flight.FutureTrader.Controls.Widget GetTradeWidget()
        {
            return AppManager.GetInstance().TradeMainWidget;
        }

        public static void SendWeldalioMsg(int IMsgType, string msg)
        {
            if (AppManager.GetInstance().GetOpenedWin<LoginWindow>() == null &&
                AppManager.GetInstance().TradeMainWindow == null)
            {
                return;
            }
            ((IDllMessageable)ApiController.Instance).NotifyReciveDllMsg(IMsgType, msg);
        }

        public static void SendWeldalioMsgAsync(int IMsgType, string msg)
        {
            if (AppManager.GetInstance().GetOpenedWin<LoginWindow>() == null &&
                AppManager.GetInstance().TradeMainWindow == null)
            {
                return;
            }
            ((IDllMessageable)ApiController.Instance).NotifyReciveDllMsgAsync(IMsgType, msg);
        }

        private static void ReceiveWeldalioMsg(int IMsgType, string msg)
        {
            ((IDllMessageable)ApiController.Instance).NotifyReciveDllMsg(IMsgType, msg);
        }

        /// <summary>
        /// 获取交易区的工具条
        /// </summary>
        public static UserControl GetTradeToolBar()
        {
            // A new toolbar instance is created on every call.
            return new Flight.FutureTrader.TradeToolBar.TradeToolBarWidget();
        }
    }
}
