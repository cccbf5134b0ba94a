using System;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The reconnect signals that panels listen to in order to ask again once the quote servers are
    /// back: both are raised from the data center's Onlined event (and PortStatus also from Offlined).
    /// </summary>
    public static partial class NewProtocol
    {
        private static EventHandler _relativeServersConnected;
        private static bool _reconnectHooked;
        private static readonly object _reconnectLock = new object();

        /// <summary>
        /// Raised each time the data center comes online again.
        /// </summary>
        public static event EventHandler RelativeServers_connected
        {
            add { HookReconnectSignals(); _relativeServersConnected += value; }
            remove { _relativeServersConnected -= value; }
        }

        /// <summary>
        /// The state of the connection that panels read before they ask again.
        /// </summary>
        public static ConnectionState instance { get; } = new ConnectionState();

        public sealed class ConnectionState
        {
            /// <summary>
            /// A command (request) can go out: the data center is online.
            /// </summary>
            public bool HasTelecomPortCmd => DataCenter.IsOnline;
        }

        internal static void HookReconnectSignals()
        {
            lock (_reconnectLock)
            {
                if (_reconnectHooked)
                {
                    return;
                }
                _reconnectHooked = true;
                DataCenter.Onlined += () =>
                {
                    _relativeServersConnected?.Invoke(DataCenter, EventArgs.Empty);
                    Signals.RaisePortStatus();
                };
                DataCenter.Offlined += Signals.RaisePortStatus;
            }
        }
    }

    /// <summary>
    /// Connection signals of the program.
    /// </summary>
    public static class Signals
    {
        private static EventHandler _portStatus;

        /// <summary>
        /// Raised when the data center's port goes online or offline; NewProtocol.instance tells which.
        /// </summary>
        public static event EventHandler PortStatus
        {
            add { NewProtocol.HookReconnectSignals(); _portStatus += value; }
            remove { _portStatus -= value; }
        }

        internal static void RaisePortStatus()
        {
            _portStatus?.Invoke(NewProtocol.DataCenter, EventArgs.Empty);
        }
    }
}
