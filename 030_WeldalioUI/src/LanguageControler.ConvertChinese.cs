using System;
using System.Runtime.InteropServices;
using Weldalio.UI.Theming;

namespace Weldalio.UI
{
    public partial class LanguageControler
    {
        /// <summary>
        /// 转换字符串
        /// </summary>
        /// <param name="text"></param>
        /// <param name="direction"></param>
        /// <returns></returns>
        internal string ConvertChinese(string text, ChineseConversionDirection direction)
        {
            // Null and empty input both come back as an empty string, never null.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            const uint f_continue = 0x02000000;
            const uint f_trad = 0x04000000;
            uint tramsDirection = direction == ChineseConversionDirection.TraditionalToSimplified ? f_continue : f_trad;
            // The size is in bytes: two per UTF-16 char plus a terminator. Five characters give 12
            // bytes.
            int cSrc = text.Length * 2 + 2; // allowing for multibytes
            var pSrc = Marshal.AllocHGlobal(cSrc);
            // A length of -1 tells the call that the source is null-terminated, so the output
            // carries a terminator for PtrToStringUni.
            WinApi.LCMapString(0x0804, tramsDirection, text, -1, pSrc, cSrc); // 0x0804 == zh-CN==Simple Chinese
            var ret = Marshal.PtrToStringUni(pSrc);
            Marshal.FreeHGlobal(pSrc);
            return ret;
        }
    }
}
