/*
 * Wraps the Encode and Decode exports of mac_address.dll. Each instance method copies the input
 * string into a StringBuilder, gives an output StringBuilder room for the result, calls the native
 * routine and returns the output text.
 */
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace Weldalio.Util
{
    public class CBase64
    {
        /// <summary>
        /// 编码函数
        /// </summary>
        /// <param name="szEncoding">输入数据地址</param>
        /// <param name="nSize">输入数据长度</param>
        /// <param name="str_dest">输出数据地址</param>
        [DllImport("mac_address.dll", EntryPoint = "Encode")]
        public static extern int Encode(StringBuilder szEncoding, int nSize, StringBuilder str_dest);

        /// <summary>
        /// 解密函数
        /// </summary>
        /// <param name="szDecoding">输入数据地址</param>
        /// <param name="nLen">输入数据长度</param>
        /// <param name="retLen">输出数据长度</param>
        /// <param name="str_dest">输出数据地址</param>
        [DllImport("mac_address.dll", EntryPoint = "Decode")]
        public static extern int Decode(StringBuilder szDecoding, int nLen, int retLen, StringBuilder str_dest);
        public CBase64() { }

        public string Encode(string str_src, int size)
        {
            StringBuilder src_str = new StringBuilder();
            src_str.Append(str_src);
            StringBuilder p_szResult = new StringBuilder();
            // Room for four output characters per three input units, rounded up, plus 10 spare:
            // size 5 gives ((5 + 2) / 3) * 4 + 10 = 18.
            p_szResult.Capacity = ((size + 2) / 3) * 4 + 10;
            Encode(src_str, size, p_szResult);
            return p_szResult.ToString();            
        }
        public string Decode(string str_src, int size, ref int ret)
        {
            StringBuilder src_str = new StringBuilder();
            src_str.Append(str_src);
            StringBuilder p_szResult = new StringBuilder();
            p_szResult.Capacity = ((size + 2) / 3) * 4 + 10;
			int retLen=0;
            // The native length is the input's byte count under Encoding.Default, not size; here
            // size only sets the output capacity.
            int src_size = Encoding.Default.GetBytes(str_src).Length;
            // ret carries the native return value back to the caller.
            ret = Decode(src_str, src_size, retLen, p_szResult);
            return p_szResult.ToString();            
        }
    }
}
