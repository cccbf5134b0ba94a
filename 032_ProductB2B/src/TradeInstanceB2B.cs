using System.Collections.Generic;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The B2B editions' trading session with the order client (the running
    /// <see cref="trader_instance.instance"/> from the product's start): the shared session, the
    /// order window's show mode, which the pages set and the order client is told of, and the order
    /// client's report of its sign-in, which the web pages read.
    /// </summary>
    public class TradeInstanceB2B : trader_instance
    {
        /// <summary>
        /// The fields of the order client's last sign-in report by name (case ignored), as
        /// <see cref="IntradeUtility.ParseText"/> reads them; empty until it reports.
        /// </summary>
        public Dictionary<string, string> NowTradeLoginInfoDic { get; private set; } = new Dictionary<string, string>();

        public void SetTradeMode(TradeChangeShowMode mode)
        {
            (trade_commands.instance as TradeCommandsB2B)?.SendMinMaxToTrade(mode);
        }

        /// <summary>
        /// Takes the order client's sign-in report (copy-data kind <see cref="IntradeConst.CPYDATA_LOGIN_PASS"/>,
        /// sent by its window <paramref name="hWnd"/>): its fields, its trade code as the session's
        /// account, its window as the order window, which gets the commands queued for it; the session is then
        /// logged in.
        /// </summary>
        public void ReceiveLoginReport(int hWnd, string report)
        {
            NowTradeLoginInfoDic = IntradeUtility.ParseText(report);
            if (NowTradeLoginInfoDic.TryGetValue(IntradeConst.ACCOUNT_TRADE_CODE, out var trade_code))
            {
                account_trade_code = trade_code;
            }
            handle_xiadan = hWnd;
            // The commands queued while no order window ran go to the one that logged in, but the
            // XD_ZYY_BTNCLICKED click notices (as Voyager's login handler does); each once, even if the window goes.
            if (!m_list_xiadan_queue.IsEmpty && IntradeUtility.IsActiveWindow(hWnd))
            {
                for (int left = m_list_xiadan_queue.Count; left > 0 && m_list_xiadan_queue.TryDequeue(out var queued); left--)
                {
                    if (queued.str_cmd != IntradeConst.XD_ZYY_BTNCLICKED)
                        trade_commands.instance.FastCallXiadanSingle(queued.str_cmd, queued.str_StockCode, queued.str_XMLData,
                            hide_active: false, pop_up: true, close_alert: true, return_result: false, hwnd: hWnd, hq_callway: "0");
                }
            }
            is_loging = true;
        }
    }
}
