using System.Collections.Generic;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// The push servers the B2B notification client may connect to, with the one in use: the
    /// client starts on one of them and moves to the next (round) when a connection fails.
    /// </summary>
    class ServerInfoCollection
    {
        private readonly List<ServerInfo> _servers;
        private int _current;

        public ServerInfoCollection(List<ServerInfo> servers)
        {
            _servers = new List<ServerInfo>(servers);
        }

        public int Count()
        {
            return _servers.Count;
        }

        public void SetCurrent(int index)
        {
            _current = index;
        }

        /// <summary>Makes the given server the current one; one not in the list is added.</summary>
        public void SetCurrent(ServerInfo info)
        {
            var index = _servers.IndexOf(info);
            if (index < 0)
            {
                _servers.Add(info);
                index = _servers.Count - 1;
            }
            _current = index;
        }

        public ServerInfo Current()
        {
            return _servers[_current];
        }

        /// <summary>Moves to the next server, after the last back to the first.</summary>
        public ServerInfo Next()
        {
            _current = (_current + 1) % _servers.Count;
            return Current();
        }

        public List<ServerInfo> GetServerInfos()
        {
            return new List<ServerInfo>(_servers);
        }
    }
}
