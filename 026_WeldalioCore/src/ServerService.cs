/*
 * Wraps a native server service and exposes two string notifications, ConnectionChanged and
 * KickChanged, as C# events that share the ConnectionChangedEventHandler delegate type. Each event
 * has its own subscriber field, a locked add and remove pair, a raise_* method and a private on_*
 * handler that invokes a snapshot of that field. Dispose(true) runs teardown and then disposes the
 * native pointer, while Dispose(false) and destroy run teardown alone.
 */
using System;
using Native = Weldalio.Native;

namespace Weldalio.Core {
    public partial class ServerService : IService, IDisposable {
        /// <summary>
        /// The state string is passed through as given; nothing here parses it, so both events
        /// deliver the raw value.
        /// </summary>
        public delegate void ConnectionChangedEventHandler(string state);

        private Handler _handle;
        private System.ValueType _connection_changed_handle_gchandle;
        private Handler _kickhandle;
        private System.ValueType _kick_changed_handle_gchandle;

        private ConnectionChangedEventHandler m_eventConnectionChanged;
        /// <summary>
        /// Event raised when ConnectionChanged event is raised from native code.
        /// </summary>
        public event ConnectionChangedEventHandler ConnectionChanged {
            // Synchronized locks on the instance, so these accessors and KickChanged's share one
            // lock and a subscription to one event briefly blocks the other.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                m_eventConnectionChanged = (ConnectionChangedEventHandler)System.Delegate.Combine(m_eventConnectionChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                m_eventConnectionChanged = (ConnectionChangedEventHandler)System.Delegate.Remove(m_eventConnectionChanged, value);
            }
        }
        ///<summary>
        ///Raises the ConnectionChanged event
        ///</summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_ConnectionChanged(string value0) {
            // Reads the field once so a concurrent remove cannot null it between the check and the
            // call.
            ConnectionChangedEventHandler handler = m_eventConnectionChanged;
            if (handler != null) { handler(value0); }
        }

        /// <summary>
        /// A separate field keeps kick subscribers apart from connection subscribers though the
        /// delegate type is shared; a handler added to one event never fires for the other.
        /// </summary>
        private ConnectionChangedEventHandler m_eventKickChanged;
        /// <summary>
        /// Event raised when KickChanged event is raised from native code.
        /// </summary>
        public event ConnectionChangedEventHandler KickChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                m_eventKickChanged = (ConnectionChangedEventHandler)System.Delegate.Combine(m_eventKickChanged, value);
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                m_eventKickChanged = (ConnectionChangedEventHandler)System.Delegate.Remove(m_eventKickChanged, value);
            }
        }
        ///<summary>
        ///Raises the KickChanged event
        ///</summary>
        [System.Runtime.CompilerServices.SpecialName]
        protected void raise_KickChanged(string value0) {
            ConnectionChangedEventHandler handler = m_eventKickChanged;
            if (handler != null) { handler(value0); }
        }

        /// <summary>
        /// Handler for ConnectionChanged event from native code.
        /// </summary>
        private void on_connection_changed(string state) {
            // Forwards to connection subscribers only; with none subscribed, the notification is
            // dropped.
            ConnectionChangedEventHandler handler = m_eventConnectionChanged;
            if (handler != null) { handler(state); };
        }

        /// <summary>
        /// Handler for KickChanged event from native code.
        /// </summary>
        private void on_kick_changed(string state) {
            // Forwards to kick subscribers only, on the calling thread.
            ConnectionChangedEventHandler handler = m_eventKickChanged;
            if (handler != null) { handler(state); };
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                // The finally disposes native_server_service even if teardown throws.
                try { teardown(); }
                finally {
                    native_server_service.Dispose();
                }
            }
            else {
                teardown();
            }
        }

        /// <summary>
        /// Dispose this object and suppress finalize
        /// </summary>
        public void Dispose() {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        private readonly server_service_ptr native_server_service;

        public int ping() {
            return 0;
        }

        private void destroy() {
            teardown();
        }
    }
}
