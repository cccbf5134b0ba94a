// https://blogs.msdn.microsoft.com/jaredpar/2009/03/19/writing-correct-p-invokes-with-safehandle/ for more information.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Weldalio.Sdk.ApmReport
{
    internal partial struct NativeUtf8String : IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Converts the string to a zero-terminated UTF-8 copy in unmanaged memory. If allocation
        /// throws OutOfMemoryException, the handle is Zero instead, so the native call receives a
        /// null pointer for that argument.
        /// </summary>
        public NativeUtf8String(string originalString)
        {
            _disposed = false;
            Handle = IntPtr.Zero;

            try
            {
                Handle = StringToUtf8Ptr(originalString);
            }
            catch (OutOfMemoryException)
            {
                Handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// A null string maps to a Zero pointer. Otherwise it reserves the UTF-8 worst case plus
        /// one byte, encodes straight from the pinned chars, and puts a 0 byte after the actual
        /// length. For "hé", GetMaxByteCount(2) is 9, so 10 bytes are reserved; 3 bytes are
        /// written, then the terminator.
        /// </summary>
        private unsafe IntPtr StringToUtf8Ptr(string originalString)
        {
            if (originalString == null)
            {
                return IntPtr.Zero;
            }

            var maxBytesLength = Encoding.UTF8.GetMaxByteCount(originalString.Length);
            IntPtr pNativeData = Marshal.AllocHGlobal((checked(maxBytesLength + 1)));
            byte* bytes = (byte*)(void*)pNativeData;
            int actualLength;
            // Pinning keeps the string from moving while the encoder reads it through a raw
            // pointer.
            fixed (char* chars = originalString)
            {
                actualLength = Encoding.UTF8.GetBytes(chars, originalString.Length, bytes, maxBytesLength);
            }
            // Native code reads the string up to this 0 byte, so it must sit right after the last
            // encoded byte, not at the end of the buffer.
            bytes[actualLength] = 0;
            return pNativeData;
        }

        /// <summary>
        /// The unmanaged address held by this struct. It is Zero for null input or a failed
        /// allocation.
        /// </summary>
        public IntPtr Handle { get; private set; }
    }

    internal static partial class HxPerfMonApi
    {
        public const int InternalError = 2;

        /// <summary>
        /// Each entry point takes zero-terminated UTF-8 pointers. The public wrappers below marshal
        /// strings through NativeUtf8String and call these only when IsAvailable is set.
        /// </summary>
        [DllImport("HxPerfMonApi.dll", EntryPoint = "StartHxPerformance")]
        private static extern int StartHxPerformanceUnsafe(
            IntPtr strStartInfo,
            out IntPtr pOutInfo, out int nOutInfoLen);

        [DllImport("HxPerfMonApi.dll", EntryPoint = "StopHxPerformance")]
        private static extern void StopHxPerformanceUnsafe(IntPtr appID);

        [DllImport("HxPerfMonApi.dll", EntryPoint = "ReleaseData")]
        private static extern void ReleaseDataUnsafe(IntPtr pData);

        [DllImport("HxPerfMonApi.dll", EntryPoint = "StartBaseMetricMonitorModule")]
        private static extern int StartBaseMetricMonitorModuleUnsafe(IntPtr strBaseMetricInfo);

        [DllImport("HxPerfMonApi.dll", EntryPoint = "StartLogUploadModule")]
        private static extern int StartLogUploadModuleUnsafe(IntPtr strLogUploadInfo);

        [DllImport("HxPerfMonApi.dll", EntryPoint = "StartHungMonitorModule")]
        private static extern int StartHungMonitorModuleUnsafe(IntPtr strHungInfo);

        [DllImport("HxPerfMonApi.dll", EntryPoint = "StartEventCollector")]
        private static extern int StartEventCollectorUnsafe(IntPtr strEventInfo);
        
        [DllImport("HxPerfMonApi.dll", EntryPoint = "ApmInit")]
        private static extern void ApmInitUnsafe(IntPtr strUserInfo);

        /// <summary>
        /// Takes eight string pointers, in the same order as the ApmPostLog wrapper's parameters.
        /// </summary>
        [DllImport("HxPerfMonApi.dll", EntryPoint = "ApmPostLog")]
        private static extern void ApmPostLogUnsafe(
            IntPtr appID, IntPtr module, 
            IntPtr logType, IntPtr business, 
            IntPtr subname, IntPtr errorCode,
            IntPtr data, IntPtr extData);

        // 自定义指标
        [DllImport("HxPerfMonApi.dll", EntryPoint = "StartCustomMetricModule")]
        private static extern int StartCustomMetricModuleUnsafe(IntPtr strCustomMetricInfo);

        [DllImport("HxPerfMonApi.dll", EntryPoint = "ApmPostCustomMetric")]
        private static extern void ApmPostCustomMetricUnsafe(
            IntPtr appID,
            IntPtr module,
            IntPtr metricName,
            IntPtr data);

        //旧数据兼容 上报
        [DllImport("HxPerfMonApi.dll", EntryPoint = "CovertOldData")]
        private static extern void CovertOldData(IntPtr ptrAppId, IntPtr ptrBussniess, IntPtr ptrData);

        /// <summary>
        /// Hands a native buffer back to the library for freeing. Does nothing when IsAvailable is
        /// false.
        /// </summary>
        public static void ReleaseData(IntPtr pData)
        {
            if (!IsAvailable)
            {
                return;
            }
            ReleaseDataUnsafe(pData);
        }

        /// <summary>
        /// Until EnsureIntegrity has succeeded, IsAvailable is false and every wrapper drops its
        /// call without error. The using declarations keep each converted string alive until the
        /// native call returns, then dispose them in reverse order when the method exits.
        /// </summary>
        public static void ApmPostLog(string appID, string module, string logType, string business, string subname, string errorCode, string data, string extData)
        {
            if (!IsAvailable)
            {
                return;
            }

            using var appIDPtr = new NativeUtf8String(appID);
            using var modulePtr = new NativeUtf8String(module);
            using var logTypePtr = new NativeUtf8String(logType);
            using var businessPtr = new NativeUtf8String(business);
            using var subnamePtr = new NativeUtf8String(subname);
            using var errorCodePtr = new NativeUtf8String(errorCode);
            using var dataPtr = new NativeUtf8String(data);
            using var extDataPtr = new NativeUtf8String(extData);
            ApmPostLogUnsafe(appIDPtr.Handle, modulePtr.Handle, logTypePtr.Handle, businessPtr.Handle,
                subnamePtr.Handle, errorCodePtr.Handle, dataPtr.Handle, extDataPtr.Handle);
        }

        public static void ApmPostCustomMetric(string appID, string module, string metricName, string data)
        {
            if (!IsAvailable)
            {
                return;
            }
            using var appIDPtr = new NativeUtf8String(appID);
            using var modulePtr = new NativeUtf8String(module);
            using var metricNamePtr = new NativeUtf8String(metricName);
            using var dataPtr = new NativeUtf8String(data);
            ApmPostCustomMetricUnsafe(
                appIDPtr.Handle,
                modulePtr.Handle,
                metricNamePtr.Handle,
                dataPtr.Handle);
        }

        /// <summary>
        /// This managed overload shares its name with the three-pointer import. Because the
        /// arguments inside are IntPtr rather than string, overload resolution picks the import.
        /// </summary>
        public static void CovertOldData(string appID, string module, string data)
        {
            if (!IsAvailable)
            {
                return;
            }
            using var appIDPtr = new NativeUtf8String(appID);
            using var modulePtr = new NativeUtf8String(module);
            using var dataPtr = new NativeUtf8String(data);
            CovertOldData(
                appIDPtr.Handle,
                modulePtr.Handle,
                dataPtr.Handle);
        }

        private static IntPtr _hxPerfLib = IntPtr.Zero;
        /// <summary>
        /// Loads the library on first access and caches the handle. If loading fails, the field
        /// stays Zero, so the next access tries again.
        /// </summary>
        private static IntPtr HxPerfLib
        {
            get
            {
                if (_hxPerfLib == IntPtr.Zero)
                {
                    _hxPerfLib = Weldalio.UI.Theming.WinApi.LoadLibrary("HxPerfMonApi.dll");
                }
                return _hxPerfLib;
            }
        }

        /// <summary>
        /// Sets IsAvailable true only if every listed export resolves; one missing name makes the
        /// whole API unavailable. Each run recomputes the flag from scratch.
        /// </summary>
        public static void EnsureIntegrity()
        {
            string[] methodNames = { 
                "StartHxPerformance", 
                "StopHxPerformance", 
                "ReleaseData", 
                "StartBaseMetricMonitorModule", 
                "StartLogUploadModule", 
                "StartHungMonitorModule", 
                "StartEventCollector",
                "ApmInit",
                "ApmPostLog"
            };

            // Starts as true so the &= chain ends true only when every lookup succeeds. Because &=
            // does not short-circuit, every name is still looked up after a failure.
            IsAvailable = true;
            foreach (var m in methodNames)
            {
                IsAvailable &= MethodExists(m);
            }
        }

        /// <summary>
        /// The gate that every public wrapper checks. It is false by default until EnsureIntegrity
        /// sets it.
        /// </summary>
        public static bool IsAvailable { get; private set; }
    }
}
