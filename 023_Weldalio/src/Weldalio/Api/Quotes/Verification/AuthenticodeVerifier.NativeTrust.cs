using System;
using System.Runtime.InteropServices;

namespace Weldalio.Api.Quotes.Verification
{
    public static partial class AuthenticodeVerifier
    {
        private static partial class NativeTrust
        {
            /// <summary>
            /// Asks the OS to verify the file's embedded signature (generic verify action, no UI, no
            /// revocation check, MD2/MD4 refused); 0 means trusted, any other value is the failure
            /// code. Where wintrust.dll is absent the call throws, which Verify reports as a failure.
            /// </summary>
            internal static int WinVerifyTrustFile(string filePath)
            {
                var path = Marshal.StringToCoTaskMemUni(filePath);
                var fileInfo = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
                try
                {
                    var info = new WinTrustFileInfo { StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo)), FilePath = path };
                    Marshal.StructureToPtr(info, fileInfo, false);
                    var data = new WinTrustData
                    {
                        StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData)),
                        UiChoice = WTD_UI_NONE,
                        RevocationChecks = WTD_REVOKE_NONE,
                        UnionChoice = WTD_CHOICE_FILE,
                        FilePointer = fileInfo,
                        StateAction = WTD_STATEACTION_IGNORE,
                        ProviderFlags = WTD_REVOCATION_CHECK_NONE | WTD_DISABLE_MD2_MD4,
                    };
                    var action = WinTrustActionGenericVerifyV2;
                    return WinVerifyTrust(IntPtr.Zero, ref action, ref data);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(fileInfo);
                    Marshal.FreeCoTaskMem(path);
                }
            }
        }
    }
}
