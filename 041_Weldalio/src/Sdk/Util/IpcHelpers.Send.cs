using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Sdk.Util
{
    /// <summary>
    /// The blocking send behind SendCopyDataAsync: one WM_COPYDATA record of type 12 (the quote side's
    /// XML, CPYDATA_HQ_DATA_XML of the trading window's type codes) whose data is an IpcXmlHead and the
    /// XML text in GB2312, as the XML's declaration names it. The head's 8-byte flag is given by no
    /// file and stays zero; its style carries the encode flag, as its comment asks.
    /// </summary>
    public partial class IpcHelpers
    {
        private const int CopyDataHqDataXml = 12;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct CopyDataStruct
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        private const int CopyDataHqData = 0;

        /// <summary>
        /// Sends a plain text reply (key=value lines, as the trading window's code request is
        /// answered) as one WM_COPYDATA record of type 0 (CPYDATA_HQ_DATA, the quote side's data):
        /// the text in GB2312 with a closing zero byte, as a C string; nothing when either window
        /// is missing.
        /// </summary>
        public static void SendCopyStrData(IntPtr srcWnd, IntPtr targetWnd, string sendStr)
        {
            if (targetWnd == IntPtr.Zero || targetWnd == new IntPtr(-1) || sendStr == null)
            {
                return;
            }
            byte[] text = Encoding.GetEncoding("GB2312").GetBytes(sendStr);
            SendCopyRecord(srcWnd, targetWnd, CopyDataHqData, text.Length + 1, data =>
            {
                Marshal.Copy(text, 0, data, text.Length);
                Marshal.WriteByte(data, text.Length, 0);
            });
        }

        /// <summary>
        /// Sends the first <paramref name="length"/> characters of <paramref name="xml"/> to
        /// <paramref name="targetWnd"/>; does nothing when either window is missing. True when the
        /// receiver handled the record (WM_COPYDATA's answer), as 059's K-line point request checks.
        /// </summary>
        public static unsafe bool SendCopyXmlData(IntPtr srcWnd, IntPtr targetWnd, string xml, int length, bool isEncode = true)
        {
            if (targetWnd == IntPtr.Zero || targetWnd == new IntPtr(-1) || string.IsNullOrEmpty(xml))
            {
                return false;
            }
            byte[] body = Encoding.GetEncoding("GB2312").GetBytes(xml.Substring(0, Math.Max(0, Math.Min(length, xml.Length))));
            int headSize = sizeof(IpcXmlHead);
            var head = new IpcXmlHead
            {
                m_ulHeadSize = (uint)headSize,
                m_ulPacketLen = (uint)(headSize + body.Length),
                m_dwStyle = isEncode ? 1u : 0u,
            };
            return SendCopyRecord(srcWnd, targetWnd, CopyDataHqDataXml, headSize + body.Length, data =>
            {
                Marshal.StructureToPtr(head, data, false);
                Marshal.Copy(body, 0, data + headSize, body.Length);
            });
        }

        /// <summary>One WM_COPYDATA record of the given type whose <paramref name="size"/> bytes <paramref name="fill"/> writes.</summary>
        private static bool SendCopyRecord(IntPtr srcWnd, IntPtr targetWnd, int type, int size, Action<IntPtr> fill)
        {
            IntPtr data = Marshal.AllocHGlobal(size);
            IntPtr record = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CopyDataStruct)));
            try
            {
                fill(data);
                Marshal.StructureToPtr(new CopyDataStruct { dwData = new IntPtr(type), cbData = size, lpData = data }, record, false);
                return SendMessage(targetWnd, CopyData.WM_COPYDATA, srcWnd, record) != IntPtr.Zero;
            }
            finally
            {
                Marshal.FreeHGlobal(record);
                Marshal.FreeHGlobal(data);
            }
        }
    }
}
