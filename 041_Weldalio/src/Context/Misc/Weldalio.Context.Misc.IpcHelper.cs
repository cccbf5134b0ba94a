/*
 * Forwards copy-data sends between a source and a target window handle to the SDK's IpcHelpers, in
 * async, plain-string and XML forms.
 */
using Weldalio.Sdk.Util;
using Weldalio.Util;
using System;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    [WeldalioInterface(typeof(IIpcHelper))]
    class IpcHelper : Singleton<IpcHelper>, IIpcHelper
    {
        /// <summary>
        /// isEncode defaults to true, as in SendCopyXmlData, and the SDK task is returned
        /// unawaited.
        /// </summary>
        public Task SendCopyDataAsync(IntPtr srcWnd, IntPtr targetWnd, string xml, int length, bool isEncode = true)
        {
            return IpcHelpers.SendCopyDataAsync(srcWnd, targetWnd, xml, length, isEncode);
        }

        public void SendCopyStrData(IntPtr srcWnd, IntPtr targetWnd, string sendStr)
        {
            Sdk.Util.IpcHelpers.SendCopyStrData(srcWnd, targetWnd, sendStr);
        }

        public void SendCopyXmlData(IntPtr srcWnd, IntPtr targetWnd, string xml, int length, bool isEncode = true)
        {
            Sdk.Util.IpcHelpers.SendCopyXmlData(srcWnd, targetWnd, xml, length, isEncode);
        }
    }
}
