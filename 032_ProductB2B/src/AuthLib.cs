/*
 * Checks the code signature of a fixed list of nine application files in the base directory
 * through AuthLibApi. It returns false on the first file that fails or on any exception, logging
 * the native error text, and true only when every file passes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Weldalio.Core.Protocols;

namespace Product.B2B
{
    public static class AuthLib
    {
        private static List<string> NeedCheckedFiles { get; } = new List<string>()
        {
            "Weldalio.Api.Quotes.dll",
            "Weldalio.Core.Common.dll",
            "Weldalio.Core.DataModel.dll",
            "Weldalio.Core.dll",
            "Weldalio.Sdk.dll",
            "WeldalioNext.B2B.Modules.dll",
            "Product.B2B.dll",
            "happ.dll",
            "happ.exe",
        };

        public static bool CheckFilesIntegrity()
        {
            try
            {
                foreach (var file in NeedCheckedFiles)
                {
                    // Each file name is resolved against the application base directory, not the
                    // current working directory.
                    var result = AuthLibApi.CheckCodeSignDLL(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file));
                    if (result == false)
                    {
                        // The reason text is read as an ANSI string from the pointer that
                        // GetCodeSignErrDLL returns.
                        var errMsg = Marshal.PtrToStringAnsi(AuthLibApi.GetCodeSignErrDLL());
                        Logger.Error("CheckFilesIntegrity 文件完整性校验异常 Msg:" + errMsg);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the native calls also counts as a failed check.
                Logger.Error("CheckFilesIntegrity 文件完整性校验异常 Error:" + ex.ToString());
                return false;
            }

            return true;
        }
    }
}
