/*
 * Binds six mac_address.dll exports that transform data in mode 0 or 1, and wraps them in instance
 * helpers. Each helper sizes its output to the next multiple of 8 bytes and passes the first
 * element by reference, then converts the result. do_des yields Base64 or raw bytes, undo_des
 * yields text with trailing zero bytes trimmed, and do_des_weituo yields uppercase hex.
 * packet_parameter builds on do_des_weituo; no helper keeps state between calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using KeraLua;

namespace Weldalio.Util
{
    public class Packet_Des
    {
        /// <summary>
        /// cplusplus与网络通信数据加密及解密函数
        /// </summary>
        /// <param name="pszSrc">输入数据地址</param>
        /// <param name="pszDest">输出数据地址</param>
        /// <param name="pLen">输入数据长度</param>
        /// <param name="pszKey">登录密码</param>
        /// <param name="nMode">0：加密，1：解密</param>
        /// <returns></returns>
        [DllImport("mac_address.dll", EntryPoint = "PacketDes_param", CharSet = CharSet.Ansi)]
        public static extern int PacketDes_param(string pszSrc, ref byte pszDest, int pLen, string pszKey, int nMode);

        /// <summary>
        /// cplusplus与网络通信数据加密及解密函数
        /// </summary>
        /// <param name="pszSrc">输入数据地址</param>
        /// <param name="pszDest">输出数据地址</param>
        /// <param name="pLen">输入数据长度</param>
        /// <param name="pszKey">登录密码</param>
        /// <param name="nMode">0：加密，1：解密</param>
        /// <returns></returns>
        [DllImport("mac_address.dll", EntryPoint = "PacketDes_param_byte", CharSet = CharSet.Ansi)]
        public static extern int PacketDes_param_byte(byte[] pszSrc, ref byte pszDest, int pLen, string pszKey, int nMode);

        /// <summary>
        /// csharp与网络通信数据加密及解密函数
        /// </summary>
        /// <param name="pszSrc">输入数据地址</param>
        /// <param name="pszDest">输出数据地址</param>
        /// <param name="pLen">输入数据长度</param>
        /// <param name="nMode">0：加密，1：解密</param>
        /// <returns></returns>
        [DllImport("mac_address.dll", EntryPoint = "PacketDes_Weituo", CharSet = CharSet.Ansi)]
        public static extern int PacketDes_Weituo(string pszSrc, ref byte pszDest, int pLen, int nMode);

        /// <summary>
        /// csharp与网络通信数据加密及解密函数
        /// </summary>
        /// <param name="pszSrc">输入数据地址</param>
        /// <param name="pszDest">输出数据地址</param>
        /// <param name="pLen">输入数据长度</param>
        /// <param name="nMode">0：加密，1：解密</param>
        /// <returns></returns>
        [DllImport("mac_address.dll", EntryPoint = "PacketDes_Weituo_byte", CharSet = CharSet.Ansi)]
        public static extern int PacketDes_Weituo_byte(byte[] pszSrc, ref byte pszDest, int pLen, int nMode);

        /// <summary>
        /// 与网管通信的des加密解密函数
        /// </summary>
        /// <param name="pszSrc">输入数据地址</param>
        /// <param name="pszDest">输出数据地址</param>
        /// <param name="pLen">输入数据长度</param>
        /// <param name="nMode">0：加密，1：解密</param>
        /// <returns></returns>
        [DllImport("mac_address.dll", EntryPoint = "PacketDes_key", CharSet = CharSet.Ansi)]
        public static extern int PacketDes_key(string pszSrc, ref byte pszDest, int pLen, int nMode);

        /// <summary>
        /// 与网管通信的des加密解密函数
        /// </summary>
        /// <param name="pszSrc">输入数据地址</param>
        /// <param name="pszDest">输出数据地址</param>
        /// <param name="pLen">输入数据长度</param>
        /// <param name="nMode">0：加密，1：解密</param>
        /// <returns></returns>
        [DllImport("mac_address.dll", EntryPoint = "PacketDes_key_byte", CharSet = CharSet.Ansi)]
        public static extern int PacketDes_key_byte(byte[] pszSrc, ref byte pszDest, int pLen, int nMode);

        public Packet_Des()
        {
        }

        /// <summary>
        /// 字符串加密函数
        /// </summary>
        /// <param name="str_src">输入字符串</param>
        /// <param name="str_dest">输出字符串</param>
        /// <param name="len">输入字符串长度</param>
        /// <param name="pszKey">密码</param>
        public void do_des(string str_src, ref string str_dest, int len, string pszKey)
        {
            // Rounds up to a multiple of 8: len 5 gives ((4 / 8) + 1) * 8 = 8, len 9 gives 16, and
            // len 0 gives 8 because -1 / 8 truncates to 0.
            byte[] ut_res1 = new byte[(((len - 1) / 8) + 1) * 8];
            int nMode = 0;
            // ref ut_res1[0] passes the array's start address, so the native side writes into the
            // whole buffer. Its return value is not read, so the full rounded buffer is used.
            PacketDes_param(str_src, ref ut_res1[0], len, pszKey, nMode);
            // The Base64 text covers every byte of the rounded buffer, padding included: 8 bytes
            // give 12 characters.
            str_dest = Convert.ToBase64String(ut_res1);

        }
        /// <summary>
        /// 字符串加密函数
        /// </summary>
        /// <param name="str_src">输入字符串</param>
        /// <param name="str_dest">输出字符串</param>
        /// <param name="len">输入字符串长度</param>
        /// <param name="pszKey">密码</param>
        public void do_des(String str_src, ref byte[] str_dest, int len, string pszKey)
        {
            byte[] ut_res1 = new byte[(((len - 1) / 8) + 1) * 8];
            int nMode = 0;
            PacketDes_param(str_src, ref ut_res1[0], len, pszKey, nMode);
            // Returns the buffer itself rather than encoding it.
            str_dest = ut_res1;
        }
        /// <summary>
        /// 字符串解密函数
        /// </summary>
        /// <param name="base64_string">输入字符串</param>
        /// <param name="str_dest">输出字符串</param>
        /// <param name="len">输入字符串长度</param>
        /// <param name="pszKey">密码</param>
        /// <returns>返回字符串长度</returns>
        public int undo_des(string base64_string, ref string str_dest, int len, string pszKey)
        {
            int datalen = (((len - 1) / 8) + 1) * 8;
            byte[] ut_res2 = new byte[datalen];
            int nMode = 1;
            // Null or empty input returns 0 without calling the native side and leaves str_dest as
            // it was.
            if (!String.IsNullOrEmpty(base64_string))
            {
                // FromBase64String throws FormatException on text that is not valid Base64; len
                // goes to the native side as the input length.
                PacketDes_param_byte(Convert.FromBase64String(base64_string), ref ut_res2[0], len, pszKey, nMode);

                int src_len = datalen;
                // Walks back from the end, dropping zero bytes: decrypted bytes 61 62 63 followed
                // by five zeros give src_len 3. Zero bytes at the end of the real data are dropped
                // too, and an all-zero buffer gives 0.
                for (int i = datalen - 1; i >= 0; i--)
                {
                    if (ut_res2[i] != 0)
                        break;
                    src_len--;
                }
                str_dest = Encoding.Default.GetString(ut_res2, 0, src_len);
                // The count returned is in bytes, which can differ from str_dest.Length for
                // multi-byte text.
                return src_len;
            }
            else
                return 0;
        }
        /// <summary>
        /// 字符串解密函数
        /// </summary>
        /// <param name="byte_string">输入字符串byte[]</param>
        /// <param name="str_dest">输出字符串</param>
        /// <param name="len">输入字符串长度</param>
        /// <param name="pszKey">密码</param>
        /// <returns>返回字符串长度</returns>
        public int undo_des(byte[] byte_string, ref string str_dest, int len, string pszKey)
        {
            int datalen = (((len - 1) / 8) + 1) * 8;
            byte[] ut_res2 = new byte[datalen];
            int nMode = 1;

            // Works like the Base64 overload but takes the cipher bytes directly, with no
            // empty-input check.
            PacketDes_param_byte(byte_string, ref ut_res2[0], len, pszKey, nMode);

            int src_len = datalen;
            for (int i = datalen - 1; i >= 0; i--)
            {
                if (ut_res2[i] != 0)
                    break;
                src_len--;
            }
            str_dest = Encoding.Default.GetString(ut_res2, 0, src_len);
            return src_len;

        }
        /// <summary>
        /// 字符串加密函数
        /// </summary>
        /// <param name="str_src">输入字符串</param>
        /// <param name="str_dest">输出字符串</param>
        /// <param name="len">输入字符串长度</param>
        public void do_des_weituo(string str_src, ref string str_dest, int len, int nMode)
        {
            // The buffer is sized from len, while the native call gets len2, the string's byte
            // count; packet_parameter passes the same byte count for both.
            byte[] ut_res = new byte[(((len - 1) / 8) + 1) * 8];
            int len2 = Encoding.Default.GetBytes(str_src).Length;
            int datalen = PacketDes_Weituo(str_src, ref ut_res[0], len2, nMode);
            // Only as many bytes as the native call reports are turned into hex, two uppercase
            // digits each: byte 10 becomes 0A.
            for (int i = 0; i < datalen; ++i)
            {
                byte chra = ut_res[i];
                string strCombin = string.Format("{0:X2}", Convert.ToInt32(chra));
                // Appends to whatever str_dest already holds, so callers start it empty.
                str_dest = str_dest + strCombin;
            }
        }

        public void packet_parameter(ref string str_param)
        {
            // The byte count is computed once and passed as len, so the buffer size and the native
            // length agree.
            int Len2 = Encoding.Default.GetBytes(str_param).Length;
            Packet_Des hdes = new Packet_Des();
            string dest_param = string.Empty;
            hdes.do_des_weituo(str_param, ref dest_param, Len2, 0);
            // Lowercases the hex and quotes it after ver=1: bytes AB 01 give ver=1 "ab01".
            str_param = string.Format("ver=1 \"{0}\"", dest_param.ToLower());
        }
    }
}
