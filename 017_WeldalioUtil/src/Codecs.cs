/*
 * Runs a string through the native digest_packet export into a 17-byte buffer and returns the
 * result either as 32 uppercase hex digits or, unformatted, as text cut at the last NUL.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using KeraLua;

namespace Weldalio.Util
{
    /// <summary>
    /// dll函数声明
    /// </summary>
    public static class Codecs
    {
        /// <summary>
        /// 协议打包函数
        /// </summary>
        /// <param name="strSrc">输入数据地址</param>
        /// <param name="length">输入数据长度</param>
        /// <param name="szKey">输出数据地址</param>
        [DllImport("mac_address.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public static extern void digest_packet(StringBuilder strSrc, int length, byte[] szKey);


        public static string DigestString(string strSrc, bool need_format)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(strSrc);
            string tempDeskey; // 临时密钥
            // All 17 bytes are handed to the native side, but the hex branch formats only the
            // first 16.
            byte[] deskey = new byte[17]; // 密钥
            int src_len;
            // This is the byte count under Encoding.Default, which exceeds strSrc.Length when
            // characters take more than one byte.
            src_len = Encoding.Default.GetBytes(strSrc).Length;
            digest_packet(sb, src_len, deskey);
            if (need_format) // 需要格式化
                tempDeskey = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}{6:X2}{7:X2}{8:X2}{9:X2}{10:X2}{11:X2}{12:X2}{13:X2}{14:X2}{15:X2}",
                    deskey[0], deskey[1], deskey[2], deskey[3], deskey[4], deskey[5], deskey[6], deskey[7], deskey[8], deskey[9], deskey[10], deskey[11], deskey[12], deskey[13], deskey[14], deskey[15]);
            else
            {
                tempDeskey = Encoding.Default.GetString(deskey);
                // Cuts at the last NUL, so any earlier NULs stay in the result; with no NUL (-1)
                // the whole decoded text is kept.
                int ret = tempDeskey.LastIndexOf("\0");
                if (ret <= 17 && ret >= 0)
                    tempDeskey = (tempDeskey.Substring(0, ret));
            }
            return tempDeskey;
        }
    }
}
