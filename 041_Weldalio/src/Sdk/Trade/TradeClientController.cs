/*
 * Opens or switches the trading client for the current account, choosing one of four paths. If
 * WeituoNew.ini under ../transaction/<account>/ sets a DefaultBrokerage other than "600", the
 * client is launched with that brokerage and nothing else runs. Otherwise, when the account menu
 * file exists, the last account whose Cursel matches gets a user_selchange XML message. If no
 * account matches, the add-account flow runs instead. With no menu file at all, the client is
 * launched with "-sc 600".
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Interop;
using System.IO;
using Weldalio.Context;
using Weldalio.Context.Misc;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Util;
using Weldalio.UI.Theming;
using Weldalio.Util;
using Microsoft.Win32;

namespace Weldalio.Sdk.Trade
{
    public static class TradeClientController
    {
        public static void StartTradeClient(string cursel)
        {
            string path = AppDomain.CurrentDomain.BaseDirectory + "..\\transaction\\" + NewProtocol.CurrentToken.Info.Account + "\\WeituoNew.ini";
            if (File.Exists(path))
            {
                var dictionary = ini_file.GetPrivateProfileIniDictionary(path);
                var item = dictionary.FirstOrDefault();
                // Any() is checked first because FirstOrDefault on an empty dictionary gives a
                // pair whose Value is null. Only the first section of the ini file is consulted.
                if (dictionary.Any() && item.Value.TryGetValue("DefaultBrokerage", out var defaultBrokerage))
                {
                    if (defaultBrokerage != "600")
                    {
                        String command = trade_commands.instance.MakeXiadanCmd(new[] { "" }, "-sc " + defaultBrokerage);
                        trade_commands.instance.call_preLoad_xia_dan("",command, "");
                        return;
                    }
                }
            }

            if (File.Exists( TradeAccountManger.instance.AccountMenupath))
            {
                var list = TradeAccountManger.instance.AccountList;
                // The scan runs from the end of the list, so when several entries share a Cursel
                // the last one wins.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var item = list[i];
                    if (item.Cursel.Equals(cursel))
                    {
                        var xmlstring =
                            "<?xml version=\"1.0\" encoding=\"GB2312\"?>\r\n<message operate=\"F12\" >\r\n<cmd>user_selchange</cmd>" +
                            item.GetAccountStringXml() + "</message>";
                        var xiadanhandle = XiaDanHelper.GetFirstHandle("Xiadan");
                        // A handle of zero or less, or one that no longer names a window, means no
                        // client is running.
                        if (xiadanhandle <= 0 ||
                            !WinApi.IsWindow(new IntPtr(xiadanhandle)))
                        {
                            trader_req_queue req = new trader_req_queue()
                            {
                                str_cmd = "Inside_Msg",
                                str_StockCode = "0",
                                str_XMLData = xmlstring,
                            };
                            // With no window to receive it, the client is launched first and the
                            // XML is put on the trader queue as an Inside_Msg request rather than
                            // sent directly.
                            trade_commands.instance.call_preLoad_xia_dan("",
                                trade_commands.instance.MakeXiadanCmd(new[] { "hq_callway=0" },
                                    "-sc " + 600),
                                "");

                            trader_instance.get_instance().m_list_xiadan_queue.Enqueue(req);
                        }
                        else
                        {
                            // A live client window gets the XML straight away as copy-data from
                            // the main window's handle.
                            IpcHelpers.SendCopyXmlData(
                                new IntPtr(trader_instance.get_instance().handle_mainwindow), new IntPtr(xiadanhandle),
                                xmlstring, xmlstring.Length, false);
                        }

                        return;
                    }
                }
                // The menu file exists but no account matches cursel, so the add-account flow
                // runs.
                trade_commands.instance.AddAccount();
                return;
            }

            trade_commands.instance.call_preLoad_xia_dan("",trade_commands.instance.MakeXiadanCmd(new[] { "hq_callway=0" }, "-sc " + 600, ""), "");
        }
    }

    /// <summary>
    /// Exposes the static controller through ITradeClientController as a singleton by passing the
    /// call straight through.
    /// </summary>
    class TradeClientControllerImpl : Singleton<TradeClientControllerImpl> , ITradeClientController
    {
        public void StartTradeClient(string cursel)
        {
            TradeClientController.StartTradeClient(cursel);
        }
    }
}
