using System;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// Base-32 conversions. length sets the output width, and 0 is the default.
    /// </summary>
    public interface INumberHelper : IWeldalioInterface
    {
        /// <summary>
        /// 10进制整数转32进制字符串
        /// </summary>
        /// <param name="nSrc">要转化的整数</param>
        /// <param name="length">想要输出的字符串位数</param>
        String Number10To32(string nSrc, int length = 0);

        /// <summary>
        /// 10进制整数转32进制字符串
        /// </summary>
        /// <param name="nSrc">要转换的整数</param>
        /// <param name="length">想要输出的字符串位数</param>
        String Number10To32(long nSrc, int length = 0);

        /// <summary>
        /// 32进制字符串转10进制字符串
        /// </summary>
        /// <param name="strDst">要转换的32进制字符串</param>
        String Number32To10(string strDst);
    }
}
