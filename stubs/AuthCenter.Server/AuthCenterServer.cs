// Stand-in for the B2B editions' sign-in (auth centre) service, which is not rebuilt: a loopback server for 032's AuthCenterTcpB2B.
using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AuthCenter.Server
{
    /// <summary>
    /// Stand-in for the B2B sign-in service. It listens on this machine and reads each sign-in request in its plain
    /// frame (the request's texts, each written with its length, UTF-8: the sign-in data, then the password block,
    /// both "key=value" joined by '&amp;'), and answers the result code, its message and the passport, in the same
    /// frame: the passport is "userid=&lt;account&gt;|signvalid=&lt;now + ValidHours, yyyyMMddHH&gt;|M_hqdns=&lt;HqDns&gt;".
    /// A request with no account (lg_account) or no password in its password block is refused (-1, no passport).
    /// </summary>
    public class AuthCenterServer
    {
        private readonly TcpListener listener;

        /// <summary>The quote servers that the passports name (M_hqdns).</summary>
        public string HqDns { get; }

        /// <summary>How long a passport is valid from its sign-in.</summary>
        public TimeSpan Validity { get; }

        public AuthCenterServer(int port, string hqDns, TimeSpan validity)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            HqDns = hqDns;
            Validity = validity;
        }

        /// <summary>Where it listens, once started.</summary>
        public IPEndPoint EndPoint => (IPEndPoint)listener.LocalEndpoint;

        public static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            var server = new AuthCenterServer(int.Parse(settings["Port"], CultureInfo.InvariantCulture), settings["HqDns"], TimeSpan.FromHours(double.Parse(settings["ValidHours"], CultureInfo.InvariantCulture)));
            server.Start();
            Console.WriteLine($"sign-in stand-in on {server.EndPoint}; Enter stops it");
            Console.ReadLine();
            server.Stop();
        }

        /// <summary>Starts listening and answers each connection until <see cref="Stop"/>.</summary>
        public void Start()
        {
            listener.Start();
            _ = AcceptAsync();
        }

        public void Stop() => listener.Stop();

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception ex) when (ex is ObjectDisposedException || ex is SocketException)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new BinaryReader(stream, Encoding.UTF8);
                    var reply = Answer(reader.ReadString(), reader.ReadString());
                    stream.Write(reply, 0, reply.Length);
                }
                catch (IOException)
                {
                    // A connection that sends no whole request (the clients' speed test) gets no answer.
                }
            }
        }

        /// <summary>The reply frame to a sign-in request.</summary>
        public byte[] Answer(string otherData, string passwordBlock)
        {
            var account = Value(otherData, "lg_account");
            var hasPassword = new[] { "wt_jymm", "wt_txmm", "dynpwd", "dynpwd2" }.Any(key => Value(passwordBlock, key).Length > 0);
            var reply = new MemoryStream();
            using (var writer = new BinaryWriter(reply, Encoding.UTF8))
            {
                if (account.Length == 0 || !hasPassword)
                {
                    writer.Write(-1);
                    writer.Write(account.Length == 0 ? "账号为空" : "密码为空");
                    writer.Write(string.Empty);
                }
                else
                {
                    writer.Write(0);
                    writer.Write("请求成功");
                    writer.Write($"userid={account}|signvalid={DateTime.Now.Add(Validity):yyyyMMddHH}|M_hqdns={HqDns}");
                }
            }
            return reply.ToArray();
        }

        /// <summary>The value of a "key=value&amp;..." text's entry; empty where it has none.</summary>
        private static string Value(string text, string key)
        {
            var entry = (text ?? string.Empty).Split('&').FirstOrDefault(it => it.StartsWith(key + "=", StringComparison.Ordinal));
            return entry?.Substring(key.Length + 1) ?? string.Empty;
        }
    }
}
