using System;
using System.Windows;
using System.Windows.Interop;
using Weldalio.Context.Misc;
using Weldalio.Core;
using Weldalio.Sdk.TradeProtocol.Protocols;
using Weldalio.Sdk.Util;
using Weldalio.Util;

namespace Weldalio.Sdk.TradeProtocal.Notify
{
    /// <summary>
    /// Tells the trade client (the order window, found by its process name) which page and security
    /// the terminal shows; nothing is sent while the client is not running.
    /// </summary>
    internal class PageChangeNotifyService : Singleton<PageChangeNotifyService>, Weldalio.Context.Misc.INotifyPageChanged, INotifyPageChanged
    {
        public void CreateNotifyPageProtocol(string pageName, Security code, string name)
        {
            SendMessage(ProtocolData.Instance.CreateNotifyPageProtocol(pageName, code, name).InnerXml);
        }

        public void SendMessage(string XmlData)
        {
            SendToTradeClient(XmlData);
        }

        /// <summary>
        /// Sends one XML message, with the GB2312 declaration, to the trade client's window from the
        /// main window (on the UI thread, which owns its handle).
        /// </summary>
        internal static void SendToTradeClient(string xmlData)
        {
            int target = XiaDanHelper.GetFirstHandle(XiaDanHelper.xidanName);
            if (target == -1 || Application.Current == null)
            {
                return;
            }
            string message = @"<?xml version=""1.0"" encoding=""GB2312""?>" + xmlData;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                var source = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                _ = IpcHelpers.SendCopyDataAsync(source, (IntPtr)target, message, message.Length, false);
            }));
        }
    }
}
