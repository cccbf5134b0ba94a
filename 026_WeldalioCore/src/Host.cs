using System;

namespace Weldalio.Core
{
    /// <summary>
    /// A machine to reach: host name (or address) and port. Two hosts with the same name (in any
    /// case) and port are the same host.
    /// </summary>
    public class Host : IEquatable<Host>
    {
        public Host(string hostName, int port)
        {
            HostName = hostName;
            Port = port;
        }

        public string HostName { get; }

        public int Port { get; }

        public bool Equals(Host other)
        {
            return other != null && Port == other.Port && string.Equals(HostName, other.HostName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Host);
        }

        public override int GetHashCode()
        {
            return (HostName?.ToLowerInvariant().GetHashCode() ?? 0) * 31 + Port;
        }

        public override string ToString()
        {
            return HostName + ":" + Port;
        }
    }
}
