using System;

namespace Weldalio.Core
{
    /// <summary>
    /// Stand-in for the native engine's half of MonitorService: the engine's network
    /// monitor is not part of this program, so its state (the monitor switch, the request/push filter and
    /// the package counters) is kept here in managed memory. Nothing in this build captures
    /// packages (the engine did), so the counters read zero.
    /// </summary>
    public partial class MonitorService
    {
        private NativeMonitor native_monitor_service = new NativeMonitor();

        private MonitorService()
        {
            _network_changed_handle = new Handler();
            native_monitor_service.Changed = on_network_changed;
        }

        private void release_native_resources()
        {
            if (_network_changed_handle != null)
            {
                _network_changed_handle.Dispose();
                _network_changed_handle = null;
            }
            native_monitor_service.Changed = null;
        }

        private class NativeMonitor
        {
            public Action Changed;
            private readonly object _lock = new object();
            private bool _enabled;
            private int _reply_count;
            private int _push_count;
            private ulong _total_size;
            private bool _filter_request = true;
            private bool _filter_push = true;

            public int monitor_service_get_network_package_count()
            {
                lock (_lock)
                {
                    return (_filter_request ? _reply_count : 0) + (_filter_push ? _push_count : 0);
                }
            }

            public void monitor_service_enbl_network_monitor(bool enable)
            {
                lock (_lock)
                {
                    _enabled = enable;
                }
            }

            public bool monitor_service_is_networ_monitor_enble()
            {
                lock (_lock)
                {
                    return _enabled;
                }
            }

            public int monitor_service_get_network_reply_package_count()
            {
                lock (_lock)
                {
                    return _reply_count;
                }
            }

            public int monitor_service_get_network_push_package_count()
            {
                lock (_lock)
                {
                    return _push_count;
                }
            }

            public ulong monitor_service_get_network_response_total_size()
            {
                lock (_lock)
                {
                    return _total_size;
                }
            }

            public void monitor_service_clear_network_package()
            {
                lock (_lock)
                {
                    _reply_count = 0;
                    _push_count = 0;
                    _total_size = 0;
                }
                Changed?.Invoke();
            }

            public void monitor_service_DoFilter(bool is_request, bool is_push, int request_id, int push_id)
            {
                lock (_lock)
                {
                    _filter_request = is_request;
                    _filter_push = is_push;
                }
                Changed?.Invoke();
            }
        }
    }
}
