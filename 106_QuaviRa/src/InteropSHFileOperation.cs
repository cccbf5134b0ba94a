using System;
using System.Runtime.InteropServices;

namespace QuaviRa
{
    /// <summary>
    /// 一次 Windows Shell 文件操作（SHFileOperation）：按 wFunc 移动、复制或删除 pFrom（到 pTo），
    /// 不弹确认框和错误框
    /// </summary>
    public class InteropSHFileOperation
    {
        public FO_Func wFunc;
        public string pFrom;
        public string pTo;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FO_Func wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT fileOp);

        /// <summary>
        /// 成功且未被中止时返回 true
        /// </summary>
        public bool Execute()
        {
            try
            {
                // FOF_SILENT | FOF_NOCONFIRMATION | FOF_NOCONFIRMMKDIR | FOF_NOERRORUI；路径串以两个 \0 结尾
                var op = new SHFILEOPSTRUCT
                {
                    wFunc = wFunc,
                    pFrom = pFrom + "\0",
                    pTo = string.IsNullOrEmpty(pTo) ? null : pTo + "\0",
                    fFlags = 0x0004 | 0x0010 | 0x0200 | 0x0400
                };
                int result = SHFileOperation(ref op);
                Helps.OutPut($"SHFileOperation {wFunc} {pFrom} -> {pTo} result={result}");
                return result == 0 && !op.fAnyOperationsAborted;
            }
            catch (Exception ex)
            {
                Helps.OutPut($"SHFileOperation {wFunc} {pFrom} -> {pTo} 异常:{ex.Message}");
                return false;
            }
        }
    }
}
