/*
 * Defines the cloud service contract and a service manager that holds a native manager pointer and
 * a list of IService objects. Callers of WaitForAllServicesAreReady or FindServiceFromType block
 * until IsRunning is true, and the lookup then matches services by exact runtime type. OnMonitor
 * forwards messages to the stored _done_monitor delegate, and Dispose releases the native pointer.
 */
using System;
using System.Collections.Generic;
using Native = Weldalio.Native;

namespace Weldalio.Core {
    public interface ICloudService {
        /// <summary>
        /// 文件上传，请求使用此方法
        /// </summary>
        void UploadRequest();

        void DownloadRequest();

        void Start();

        void Stop();

        /// <summary>
        /// 获得当前的版本号
        /// </summary>
        int GetVersion();

        string GetStorePath();

        string GetBizName();
    }

    public partial class ServiceManager : IDisposable {
        /// <summary>
        /// Both bool parameters are marshalled as one-byte values (UnmanagedType.U1), so an
        /// unmanaged caller passes a single byte for each.
        /// </summary>
        public delegate void DoneHandler([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool success, uint code, string message, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool IscancelProxy);

        public delegate void DoneMonitorHandler(string message);

        public bool IsRunning = false;

        private readonly service_manager_ptr native_service_manager;

        private DoneHandler _done;
        private DoneMonitorHandler _done_monitor;
        private System.ValueType _done_handler_gchandle;
        private System.ValueType _monitor_done_handler_gchandle;

        public static ServiceManager create(UserInfo user_info) {
            return new ServiceManager(user_info);
        }

        /// <summary>
        /// 等到所有自动启动的服务开启成功
        /// </summary>
        public void WaitForAllServicesAreReady() {
            // Polls every 100 ms on the calling thread with no timeout, so the call returns only
            // after IsRunning becomes true; if it is already true it returns at once.
            if (!IsRunning) {
                do {
                    System.Threading.Thread.Sleep(100);
                } while (!IsRunning);
            }
        }

        private List<IService> Services;

        /// <summary>
        /// 根据Services的type进行service的查找
        /// </summary>
        public ServiceType FindServiceFromType<ServiceType>() where ServiceType : IService {
            if (!IsRunning) {
                do {
                    System.Threading.Thread.Sleep(100);
                } while (!IsRunning);
            }

            // Matches the exact runtime type only, so a subclass of ServiceType or an interface
            // given as ServiceType never matches; the first match wins, and with none the result
            // is default, which is null for reference types.
            foreach (IService s in Services) {
                var type = s.GetType();
                if (type.Equals(typeof(ServiceType))) {
                    return (ServiceType)(Object)s;
                }
            }

            return default(ServiceType);
        }

        /// <summary>
        /// 停止服务
        /// </summary>
        public void Stop() {
            
        }

        /// <summary>
        /// 在init的时候，如果监控到错误，发送消息给C#使用者
        /// </summary>
        public void OnMonitor(string message) {
            // Requires _done_monitor to be set; a null delegate here throws
            // NullReferenceException.
            _done_monitor(message);
        }

        public void destroy() {
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                // The empty try with the release in finally keeps the native release from being
                // cut short by a thread abort, which .NET Framework defers until a finally block
                // ends.
                try { }
                finally {
                    native_service_manager.Dispose();
                }
            }
        }

        /// <summary>
        /// Dispose this object and suppress finalize
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
}
}
