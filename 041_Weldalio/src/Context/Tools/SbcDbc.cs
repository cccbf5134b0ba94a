using Weldalio.Util;

namespace Weldalio.Context.Tools
{
    /// <summary>
    /// 将功能还原到系统sdk中
    /// </summary>
    class SbcDbc : Singleton<SbcDbc>, ISbcDbc
    {
        /// <summary>
        /// 检验是否为全角字符串
        /// </summary>
        /// <param name="checkString"></param>
        /// <returns></returns>
        public bool IsSBC(string checkString)
        {
            // IsSBC and IsDBC check a string; ToSBC and ToDBC convert one. All four forward to
            // Weldalio.Util.SBC_DBC.
            return Weldalio.Util.SBC_DBC.is_SBC(checkString);
        }

        /// <summary>
        /// 检验是否为半角字符串
        /// </summary>
        /// <param name="checkString"></param>
        /// <returns></returns>
        public bool IsDBC(string checkString)
        {
            return Weldalio.Util.SBC_DBC.is_DBC(checkString);
        }

        /// <summary>
        /// 半角转全角
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string ToSBC(string input)
        {
            // Half-width to full-width; ToDBC does the reverse.
            return Weldalio.Util.SBC_DBC.ToSBC(input);
        }

        /// <summary>
        /// 全角转半角
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public string ToDBC(string input)
        {
            return Weldalio.Util.SBC_DBC.ToDBC(input);
        }
    }
}
