using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Weldalio.Core.Proxy
{
    /// <summary>
    /// The proxy that connections go through, made from the user's proxy settings
    /// (NetworkManager.CreateProxyProvider). Until one is made every connection is direct.
    /// </summary>
    public class ProxyProvider
    {
        public static ProxyProvider Current { get; internal set; } = new ProxyProvider(false, ProxyCategory.None, null, string.Empty, string.Empty);

        public ProxyProvider(bool enabled, ProxyCategory category, Host host, string userName, string password)
        {
            ProxyEnabled = enabled && category != ProxyCategory.None;
            Category = category;
            Host = host;
            UserName = userName ?? string.Empty;
            Password = password ?? string.Empty;
        }

        public bool ProxyEnabled { get; }

        public ProxyCategory Category { get; }

        public Host Host { get; }

        public string UserName { get; }

        public string Password { get; }

        public bool CredentialsEnable => !string.IsNullOrEmpty(UserName);

        /// <summary>
        /// Before any login, HTTP requests take the system's proxy settings.
        /// </summary>
        public static void InitHttpAutoConfigProxy()
        {
            WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
        }

        /// <summary>
        /// Points every HTTP request of the process at this proxy: an HTTP proxy by its address, the
        /// IE kind by the system's settings. HTTP requests cannot go through a SOCKS proxy here, so
        /// they go direct when it is off or a SOCKS one.
        /// </summary>
        public void HttpGlobalProxy()
        {
            if (ProxyEnabled && Category == ProxyCategory.IE)
            {
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
            }
            else if (ProxyEnabled && (Category == ProxyCategory.Http || Category == ProxyCategory.Socket))
            {
                var proxy = new WebProxy(Host.HostName, Host.Port);
                if (CredentialsEnable)
                {
                    proxy.Credentials = new NetworkCredential(UserName, Password);
                }
                WebRequest.DefaultWebProxy = proxy;
            }
            else
            {
                WebRequest.DefaultWebProxy = new WebProxy();
            }
        }

        /// <summary>
        /// Connects to <paramref name="host"/>:<paramref name="port"/> through the proxy, within
        /// <paramref name="timeout"/> milliseconds.
        /// </summary>
        public async Task<TcpClient> CreateTCPConnection(string host, int port, int timeout)
        {
            using (var cancel = new CancellationTokenSource(timeout))
            {
                return await Task.Run(() => TcpTunnel(new Host(host, port), null, 0, cancel.Token), cancel.Token);
            }
        }

        /// <summary>
        /// A TCP connection to <paramref name="to"/>, through the proxy when it is on. <paramref name="in"/> is a
        /// socket to connect instead of a new one; <paramref name="internalServerPort"/> the local port
        /// to bind (0: any).
        /// </summary>
        public TcpClient TcpTunnel(Host to, Socket @in = null, int internalServerPort = 0, CancellationToken token = default(CancellationToken))
        {
            var client = @in == null ? new TcpClient() : new TcpClient { Client = @in };
            if (internalServerPort != 0)
            {
                client.Client.Bind(new IPEndPoint(IPAddress.Any, internalServerPort));
            }
            using (token.Register(client.Close))
            {
                try
                {
                    var through = ProxyEnabled ? ProxyHost(to) : null;
                    if (through == null)
                    {
                        client.Connect(to.HostName, to.Port);
                        return client;
                    }
                    client.Connect(through.HostName, through.Port);
                    var stream = client.GetStream();
                    if (Category == ProxyCategory.Socks5)
                    {
                        Socks5Connect(stream, to);
                    }
                    else if (Category == ProxyCategory.Socket4)
                    {
                        Socks4Connect(stream, to);
                    }
                    else
                    {
                        HttpConnect(stream, to);
                    }
                    return client;
                }
                catch (Exception) when (token.IsCancellationRequested)
                {
                    client.Close();
                    throw new OperationCanceledException(token);
                }
                catch (Exception)
                {
                    client.Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// The proxy to go through: the set one, or for the IE kind the system's proxy for the
        /// target (none when the target bypasses it).
        /// </summary>
        private Host ProxyHost(Host to)
        {
            if (Category != ProxyCategory.IE)
            {
                return Host;
            }
            var target = new Uri("http://" + to.HostName + ":" + to.Port);
            var system = WebRequest.GetSystemWebProxy();
            if (system.IsBypassed(target))
            {
                return null;
            }
            var proxy = system.GetProxy(target);
            return proxy == null || proxy == target ? null : new Host(proxy.Host, proxy.Port);
        }

        private void HttpConnect(NetworkStream stream, Host to)
        {
            var request = new StringBuilder();
            request.Append("CONNECT ").Append(to).Append(" HTTP/1.1\r\nHost: ").Append(to).Append("\r\n");
            if (CredentialsEnable)
            {
                request.Append("Proxy-Authorization: Basic ")
                       .Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(UserName + ":" + Password))).Append("\r\n");
            }
            request.Append("\r\n");
            var bytes = Encoding.ASCII.GetBytes(request.ToString());
            stream.Write(bytes, 0, bytes.Length);

            // The reply's head ends with an empty line; its status line reads "HTTP/1.x 200 ...".
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                head.Append((char)ReadByte(stream));
            }
            var status = head.ToString().Split(' ');
            if (status.Length < 2 || status[1] != "200")
            {
                throw new IOException("proxy refused CONNECT " + to + ": " + head.ToString().Split('\r')[0]);
            }
        }

        private void Socks5Connect(NetworkStream stream, Host to)
        {
            // Greeting: version 5 and the methods offered, no authentication (0) and user/password (2).
            Write(stream, CredentialsEnable ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 });
            var method = ReadExactly(stream, 2);
            if (method[0] != 5 || method[1] == 0xFF)
            {
                throw new IOException("SOCKS5 proxy accepts none of the offered methods");
            }
            if (method[1] == 2)
            {
                var user = Encoding.UTF8.GetBytes(UserName);
                var password = Encoding.UTF8.GetBytes(Password);
                var auth = new byte[3 + user.Length + password.Length];
                auth[0] = 1;
                auth[1] = (byte)user.Length;
                Buffer.BlockCopy(user, 0, auth, 2, user.Length);
                auth[2 + user.Length] = (byte)password.Length;
                Buffer.BlockCopy(password, 0, auth, 3 + user.Length, password.Length);
                Write(stream, auth);
                if (ReadExactly(stream, 2)[1] != 0)
                {
                    throw new IOException("SOCKS5 proxy refused the user name and password");
                }
            }

            // Request: version, command, reserved, then the address by its type and the port.
            byte[] address;
            AddrType type;
            if (IPAddress.TryParse(to.HostName, out var ip))
            {
                address = ip.GetAddressBytes();
                type = ip.AddressFamily == AddressFamily.InterNetworkV6 ? AddrType.Ipv6 : AddrType.Ipv4;
            }
            else
            {
                var name = Encoding.ASCII.GetBytes(to.HostName);
                address = new byte[name.Length + 1];
                address[0] = (byte)name.Length;
                Buffer.BlockCopy(name, 0, address, 1, name.Length);
                type = AddrType.Domain;
            }
            var request = new byte[6 + address.Length];
            request[0] = 5;
            request[1] = (byte)Socks5Cmd.Connect;
            request[3] = (byte)type;
            Buffer.BlockCopy(address, 0, request, 4, address.Length);
            request[4 + address.Length] = (byte)(to.Port >> 8);
            request[5 + address.Length] = (byte)to.Port;
            Write(stream, request);

            var reply = ReadExactly(stream, 4);
            if (reply[1] != 0)
            {
                throw new IOException("SOCKS5 proxy refused CONNECT " + to + " with reply " + reply[1]);
            }
            // The bound address and port that follow are read and dropped.
            var bound = (AddrType)reply[3] == AddrType.Ipv4 ? 4 : (AddrType)reply[3] == AddrType.Ipv6 ? 16 : ReadByte(stream);
            ReadExactly(stream, bound + 2);
        }

        private void Socks4Connect(NetworkStream stream, Host to)
        {
            // SOCKS4a: a name the proxy resolves goes after the user id, with the address 0.0.0.1.
            IPAddress.TryParse(to.HostName, out var ip);
            var name = ip == null ? Encoding.ASCII.GetBytes(to.HostName + "\0") : new byte[0];
            var user = Encoding.ASCII.GetBytes(UserName + "\0");
            var request = new byte[8 + user.Length + name.Length];
            request[0] = 4;
            request[1] = 1;
            request[2] = (byte)(to.Port >> 8);
            request[3] = (byte)to.Port;
            Buffer.BlockCopy(ip == null ? new byte[] { 0, 0, 0, 1 } : ip.GetAddressBytes(), 0, request, 4, 4);
            Buffer.BlockCopy(user, 0, request, 8, user.Length);
            Buffer.BlockCopy(name, 0, request, 8 + user.Length, name.Length);
            Write(stream, request);
            var reply = ReadExactly(stream, 8);
            if (reply[1] != 0x5A)
            {
                throw new IOException("SOCKS4 proxy refused CONNECT " + to + " with reply " + reply[1]);
            }
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        private static int ReadByte(Stream stream)
        {
            var value = stream.ReadByte();
            if (value < 0)
            {
                throw new IOException("proxy closed the connection");
            }
            return value;
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var bytes = new byte[count];
            for (var read = 0; read < count;)
            {
                var got = stream.Read(bytes, read, count - read);
                if (got == 0)
                {
                    throw new IOException("proxy closed the connection");
                }
                read += got;
            }
            return bytes;
        }
    }
}
