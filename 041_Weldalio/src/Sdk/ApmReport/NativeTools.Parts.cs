using System;
using System.Runtime.InteropServices;

namespace Weldalio.Sdk.ApmReport
{
    internal partial struct NativeUtf8String
    {
        /// <summary>
        /// Frees the unmanaged copy once; a zero handle frees nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            Marshal.FreeHGlobal(Handle);
            Handle = IntPtr.Zero;
            _disposed = true;
        }
    }

    partial struct NativeGbkString
    {
        /// <summary>
        /// Frees the unmanaged copy once; a zero handle frees nothing.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            Marshal.FreeHGlobal(_handle);
            _handle = IntPtr.Zero;
            _disposed = true;
        }
    }

    internal static partial class HxPerfMonApi
    {
        /// <summary>
        /// Starts the monitor with the JSON start info; the monitor's JSON answer (its process id)
        /// comes back in <paramref name="outInfo"/>, null when it gave none.
        /// </summary>
        public static int StartHxPerformance(string startInfo, out string outInfo)
        {
            outInfo = null;
            if (!IsAvailable)
            {
                return InternalError;
            }
            using var startInfoPtr = new NativeUtf8String(startInfo);
            var result = StartHxPerformanceUnsafe(startInfoPtr.Handle, out var pOutInfo, out var nOutInfoLen);
            if (pOutInfo != IntPtr.Zero)
            {
                var bytes = new byte[nOutInfoLen];
                Marshal.Copy(pOutInfo, bytes, 0, nOutInfoLen);
                outInfo = System.Text.Encoding.UTF8.GetString(bytes);
                ReleaseData(pOutInfo);
            }
            return result;
        }

        public static void StopHxPerformance(string appID)
        {
            if (!IsAvailable)
            {
                return;
            }
            using var appIDPtr = new NativeUtf8String(appID);
            StopHxPerformanceUnsafe(appIDPtr.Handle);
        }

        public static int StartBaseMetricMonitorModule(string info) => StartModule(StartBaseMetricMonitorModuleUnsafe, info);

        public static int StartLogUploadModule(string info) => StartModule(StartLogUploadModuleUnsafe, info);

        public static int StartHungMonitorModule(string info) => StartModule(StartHungMonitorModuleUnsafe, info);

        public static int StartEventCollector(string info) => StartModule(StartEventCollectorUnsafe, info);

        public static int StartCustomMetricModule(string info) => StartModule(StartCustomMetricModuleUnsafe, info);

        public static void ApmInit(string userInfo)
        {
            if (!IsAvailable)
            {
                return;
            }
            using var userInfoPtr = new NativeUtf8String(userInfo);
            ApmInitUnsafe(userInfoPtr.Handle);
        }

        /// <summary>Hands the JSON info of a monitor module to its native start entry.</summary>
        private static int StartModule(Func<IntPtr, int> start, string info)
        {
            if (!IsAvailable)
            {
                return InternalError;
            }
            using var infoPtr = new NativeUtf8String(info);
            return start(infoPtr.Handle);
        }

        /// <summary>
        /// True when the reporting library loaded and exports <paramref name="methodName"/>.
        /// </summary>
        private static bool MethodExists(string methodName)
        {
            return HxPerfLib != IntPtr.Zero && Weldalio.UI.Theming.WinApi.GetProcAddress(HxPerfLib, methodName) != IntPtr.Zero;
        }
    }
}
