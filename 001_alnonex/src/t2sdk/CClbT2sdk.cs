/*
 * Static helpers forward version queries to Module1 and return its integer results unchanged,
 * while CGlbEncoding holds one shared GB18030 encoding.
 */
using System.Text;
using alnonex.t2sdk.impl;

namespace alnonex.t2sdk
{
    class CGlbEncoding
    {
        public CGlbEncoding() { }
        /// <summary>
        /// Resolved once, when the static fields of CGlbEncoding are first initialized.
        /// </summary>
        internal static System.Text.Encoding gb18030 = Encoding.GetEncoding("GB18030");
    }

    /// <summary>
    /// 包装这个类的作用有两个:
    /// 1) 方便使用 t2sdk
    /// 2) 隔离了 native code, 如果有安全审核 , 可以试图将这些风险隔离掉
    /// </summary>
    public class CClbT2sdk
    {
        public static int GetT2sdkVersionInfo()
        {
            int nVersion = Module1.GetVersionInfo();            
            return nVersion;
        }


        public static unsafe int GetPackVersionCSharp(void *lpBuffer)
        {
            // lpBuffer goes to Module1 unchanged.
            int nVer = Module1.GetPackVersion(lpBuffer);
            return nVer;
        }
    }
}
