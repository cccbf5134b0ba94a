/*
 * Holds one shared GB2312 encoding, built once, that is used when auth and proxy strings are
 * turned into native bytes.
 */
using System.Text;

namespace CSharpGMS.Business.Defines
{
    internal static class EncodingMode
    {
        internal static Encoding Gbk2312 { get; set; } = Encoding.GetEncoding("gb2312");
    }
}
