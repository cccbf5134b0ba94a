/*
 * Exposes a process-wide MonitorService singleton that forwards network-monitor queries and
 * controls to a native monitor object, raises managed events for network and subscription changes,
 * and defines the request and response package types that describe monitored traffic. Every
 * counter, size and filter method is a direct pass-through, so its result comes straight from the
 * native side. Native resources are released through release_native_resources on both explicit
 * disposal and finalization. The package classes are plain property bags holding their
 * dictionaries and arrays by reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace Weldalio.Core
{
    public partial class MonitorService : IDisposable
    {



        public delegate void NetworkChangedEventHandler();
        public delegate void SubScribeChangedEventHandler(string msg);


        /// <summary>
        /// Created lazily by the instance getter and guarded by _instance_lock, so concurrent first
        /// calls still build only one MonitorService.
        /// </summary>
        private static MonitorService _instance = null;
        private static object _instance_lock = new object();
        private Handler _network_changed_handle;
        private ValueType _network_changed_handle_gchandle;

        public int get_network_package_count()
        {
            return this.native_monitor_service.monitor_service_get_network_package_count();
        }
        public void enable_network_monitor(bool enable)
        {
            this.native_monitor_service.monitor_service_enbl_network_monitor(enable);
        }
        public bool is_networ_monitor_enble()
        {
            return this.native_monitor_service.monitor_service_is_networ_monitor_enble();
        }
        public int get_network_reply_package_count()
        {
            return this.native_monitor_service.monitor_service_get_network_reply_package_count();
        }
        public int get_network_push_package_count()
        {
            return this.native_monitor_service.monitor_service_get_network_push_package_count();
        }
        public ulong get_network_response_total_size()
        {
            return this.native_monitor_service.monitor_service_get_network_response_total_size();
        }
        public void clear_network_package()
        {
            this.native_monitor_service.monitor_service_clear_network_package();
        }
        /// <summary>
        /// Passes the two flags and the two ids through unchanged; how they combine into a filter
        /// is decided by the native service.
        /// </summary>
        public void DoFilter(bool IsRequest, bool IsPush, int RequestId, int PushId)
        {
            this.native_monitor_service.monitor_service_DoFilter(IsRequest, IsPush, RequestId, PushId);
        }

        public static MonitorService instance
        {
            get
            {
                // The lock covers both the null check and the creation, so two threads cannot each
                // see null and build separate instances.
                lock (_instance_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new MonitorService();
                    }
                    return _instance;
                }
            }
        }

        public event NetworkChangedEventHandler NetworkChanged;

        /// <summary>
        /// Raises NetworkChanged only when at least one handler is attached, since invoking a null
        /// delegate would throw.
        /// </summary>
        private void on_network_changed()
        {
            if (this.NetworkChanged != null)
            {
                this.NetworkChanged();
            }
        }
        public event SubScribeChangedEventHandler SubscriChanged;

        /// <summary>
        /// Public, so outside code can raise SubscriChanged with an info string; it does nothing
        /// when no handler is attached.
        /// </summary>
        public void no_subscribe_changed(string info)
        {
            if (this.SubscriChanged != null)
            {
                this.SubscriChanged(info);
            }
        }

        /// <summary>
        /// Both branches release native resources, so explicit Dispose and the finalizer act the
        /// same; GC.SuppressFinalize in the public Dispose stops the finalizer from repeating the
        /// release after an explicit call.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                release_native_resources();
            }
            else
            {
                release_native_resources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MonitorService()
        {
            this.Dispose(false);
        }
    };
    public class monitor_network_request_package
    {
        private Dictionary<string, string> _data;

        private DateTime _time;

        public Dictionary<string, string> data
        {
            get { return _data; }
            set { _data = value; }
        }

        public DateTime time
        {
            get { return _time; }
            set { _time = value; }
        }

    };

    public class monitor_network_response_package
    {
        private UInt32 _status_code;

        private string _status_message;

        /// <summary>
        /// Jagged array: each element is its own byte array, so the raw content is kept as several
        /// separate arrays of independent length.
        /// </summary>
        private byte[][] _raw;

        private DateTime _time;

        public UInt32 status_code
        {
            get { return _status_code; }
            set { _status_code = value; }
        }
        public string status_message
        {
            get { return _status_message; }
            set { _status_message = value; }
        }
        public byte[][] raw
        {
            get { return _raw; }
            set { _raw = value; }
        }
        public DateTime time
        {
            get { return _time; }
            set { _time = value; }
        }
    };

    /// <summary>
    /// Adds to the base response a list of uint-keyed records plus one extra uint-keyed dictionary,
    /// with values left as untyped objects.
    /// </summary>
    public class monitor_network_hxfile_response_package : monitor_network_response_package
    {
        private List<Dictionary<uint, object>> _data;
        private Dictionary<uint, object> _extra_data;
        public List<Dictionary<uint, object>> data
        {
            get { return _data; }
            set { _data = value; }
        }

        public Dictionary<uint, object> extra_data
        {
            get { return _extra_data; }
            set { _extra_data = value; }
        }
    };


}
