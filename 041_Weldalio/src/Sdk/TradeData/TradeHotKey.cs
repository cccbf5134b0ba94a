/*
 * Handles the F12 trading hot key by launching or switching the trading client. A DefaultBrokerage
 * setting in the logged-in account's WeituoNew.ini wins. Next, the last account marked as selected
 * is sent to a running Xiadan window or queued while one is preloaded. With no selected account
 * the add-account flow runs, and without the account menu file a default launch happens.
 */
using Weldalio.Context.Interface;
using Weldalio.Core.Protocols;
using Weldalio.Sdk.Util;
using Weldalio.UI.Theming;
using System;
using System.IO;
using System.Linq;

namespace Weldalio.Sdk.TradeData
{
    public static class TradeHotKey
    {
        private const string _cursel = "1";
        public static void HandleF12()
        {
            //SolutionFolder/transaction/[token]/WeituoNew.ini
            var iniPath = AppDomain.CurrentDomain.BaseDirectory
                          + "..\\transaction\\"
                          + NewProtocol.CurrentToken.Info.Account + '\\'
                          + "WeituoNew.ini";

            if (File.Exists(iniPath))
            {
                var iniDic = ini_file.GetPrivateProfileIniDictionary(iniPath);
                // FirstOrDefault on an empty dictionary yields a pair whose Value is null, which
                // the check below covers.
                var firstSection = iniDic.FirstOrDefault();
                var sectionPair = firstSection.Value;
                string value;
                // A DefaultBrokerage of "600" falls through to the account-based path, which
                // itself launches with -sc 600.
                if (sectionPair != null && sectionPair.TryGetValue("DefaultBrokerage", out value) && value != "600")
                {
                    string xml = trade_commands.instance.MakeXiadanCmd(new string[] { "" }, $"-sc {value}", "");
                    trade_commands.instance.call_xia_dan2(xml);
                    return;
                }
            }

            if (File.Exists(TradeAccountManger.instance.AccountMenupath))
            {
                var accountList = TradeAccountManger.instance.AccountList;

                // Walking from the end means the last account with Cursel "1" wins when several
                // are marked.
                for (int i = accountList.Count - 1; i >= 0; i--)
                {
                    var item = accountList[i];
                    if (item.Cursel.Equals(_cursel))
                    {
                        var xmlData =
                            "<?xml version=\"1.0\" encoding=\"GB2312\"?>\r\n<message operate=\"F12\" >\r\n<cmd>user_selchange</cmd>"
                            + item.GetAccountStringXml() + "</message>";
                        var handle = XiaDanHelper.GetFirstHandle("Xiadan");
                        // Without a live window, the message is queued on trader_instance while
                        // the client is preloaded; otherwise it is sent straight to that window.
                        if (handle <= 0 || !WinApi.IsWindow(new IntPtr(handle)))
                        {
                            var tradeReqQueue = new trader_req_queue
                            {
                                str_cmd = "Inside_Msg",
                                str_StockCode = "0",
                                str_XMLData = xmlData,
                            };
                            trade_commands.instance.call_preLoad_xia_dan("", trade_commands.instance.MakeXiadanCmd(new string[] { "hq_callway=0" }, "-sc 600", ""), "");
                            trader_instance.get_instance().m_list_xiadan_queue.Enqueue(tradeReqQueue);
                        }
                        else
                        {
                            IpcHelpers.SendCopyDataAsync((IntPtr)trader_instance.get_instance().handle_mainwindow, new IntPtr(handle), xmlData, xmlData.Length);
                        }

                        return;
                    }

                }
                // Reached only when no account is marked as selected.
                trade_commands.instance.AddAccount();
            }
            else
            {
                trade_commands.instance.call_xia_dan("hq_callway=0", "-sc 600", "");
            }
        }
    }
}
