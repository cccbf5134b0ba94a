using Weldalio.Util;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class NumberHelper : Singleton<NumberHelper>, INumberHelper
    {

        /// <summary>
        /// 十进制数转32进制
        /// </summary>
        /// <param name="nSrc">要转换的数据</param>
        /// <param name="length">补位</param>
        /// <returns></returns>
        public string Number10To32(string nSrc, int length = 0)
        {
            // length is the padding width; 0 is the default.
            return Weldalio.Util.MathUtility.Number10To32(nSrc, length);
        }

        /// <summary>
        /// 十进制数转32进制
        /// </summary>
        /// <param name="nSrc">要转换的数据</param>
        /// <param name="length">补位</param>
        /// <returns></returns>
        public string Number10To32(long nSrc, int length = 0)
        {
            // Same conversion from a long value, with the same padding argument.
            return Weldalio.Util.MathUtility.Number10To32(nSrc, length);
        }

        /// <summary>
        /// 32进制数转十进制
        /// </summary>
        /// <param name="strDst"></param>
        /// <returns></returns>
        public string Number32To10(string strDst)
        {
            // Returns the decimal result as a string.
            return Weldalio.Util.MathUtility.Number32To10(strDst);
        }
    }
}
