/*
 * Registers a window that announces itself with a UID line: the sender's handle is stored under
 * that UID in XiaDanHelper.list_hWndLogin, marked as not yet logged in. When the UID is "Xiadan",
 * pending "Inside_Msg" requests in the shared m_list_xiadan_queue are pushed to that window at
 * once. All other queued requests are kept for CopyDataLoginPass, which sends them after the
 * window reports a successful login.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using Weldalio.Sdk.Util;
using Weldalio.Util;
using Newtonsoft.Json.Linq;
using Product.Voyager.Trade.Legacy;

namespace Product.Voyager.Trade.TradeProtocol
{
    class CopyDataHwndHandler : IBatchProtocolHandler
    {
        public Task ProcessBatchAsync(CopyDataMessage context)
        {
            
            var TradeCmdString = context.TradeMessage;

            // Messages without a UID key are ignored entirely: nothing is registered and
            // ProtocalName stays unset.
            if (TradeProtocolHelper.ParseCommand(TradeCmdString).TryGetValue("UID", out string UID))
            {
                context.ProtocalName = "CopyDataHwnd";
                
                string str_exe_name = UID;

                XiaDanHelper.hwndLoginClass obj_xiadan_login = new XiaDanHelper.hwndLoginClass();

                obj_xiadan_login.ExeName = str_exe_name;

                obj_xiadan_login.handle = context.SourceHwnd;

                obj_xiadan_login.is_login = false;

                // Each UID message adds a new entry without checking for an existing one, so
                // repeating the announcement from the same handle adds a second entry.
                XiaDanHelper.list_hWndLogin.Add(obj_xiadan_login);

                if (UID == "Xiadan")
                {
                    //获取到登录窗口的句柄之后，这时候先把m_list_xiadan_queue队列中的需要
                    //先发送的数据发送到先到的登录窗口中，对于后来的登录窗口，在登录之后，
                    //在自动完成数据的发送

                    ConcurrentQueue<trader_req_queue>  intermediateStorageQueue = new ConcurrentQueue<trader_req_queue>();

                    // The queue is drained completely so that Inside_Msg items can be picked out
                    // from any position. Each one is sent from the main window handle to the
                    // announcing window with its XML payload and length.
                    while (trader_instance.instance.m_list_xiadan_queue.TryDequeue(out var message))
                    {
                        if (message.str_cmd == "Inside_Msg")
                        {
                            IpcHelpers.SendCopyXmlData((IntPtr)trader_instance.instance.handle_mainwindow, (IntPtr)context.SourceHwnd, message.str_XMLData, message.str_XMLData.Length);
                            
                            Logger.Info("Inside_Msg cmd=" + message.str_cmd);
                        } else
                        {

                            intermediateStorageQueue.Enqueue(message);
                        }
                    }

                    // Putting the kept items back after the drain preserves their relative order,
                    // so the login handler later sends them in the sequence they were queued.
                    while (intermediateStorageQueue.TryDequeue(out var message))
                    {
                        trader_instance.instance.m_list_xiadan_queue.Enqueue(message);
                    }
                }
            }
            // All work here is synchronous, so a completed task is returned.
            return Task.CompletedTask;

        }
    }
}
