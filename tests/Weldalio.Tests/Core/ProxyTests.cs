using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Weldalio.Core;
using Weldalio.Core.Proxy;
using Xunit;

namespace Weldalio.Tests.Core
{
    /// <summary>
    /// The login box's network settings, read back into the proxy that connections go through. The
    /// settings are process-wide, so each test leaves the proxy off.
    /// </summary>
    [Collection(Weldalio.Tests.Widgets.ProxySettingsCollection.Name)]
    public class ProxyTests : IDisposable
    {
        private readonly TcpListener proxy = new TcpListener(IPAddress.Loopback, 0);

        public ProxyTests()
        {
            proxy.Start();
        }

        public void Dispose()
        {
            proxy.Stop();
            NetworkManager.Current.ImportConfig(XElement.Parse(
                "<NetworkManager><ProxyManager IsEnabled='false' Category='None' Host='' Port='0' UserName='' Password='' /></NetworkManager>"));
            NetworkManager.Current.CreateProxyProvider();
        }

        private void UseProxy(ProxyCategory category, string userName, string password)
        {
            // set in the login box, saved to the network settings file, and read back at the next start
            var proxySettings = ProxyManager.Current;
            proxySettings.IsEnabled = true;
            proxySettings.Category = category;
            proxySettings.Host = "127.0.0.1";
            proxySettings.Port = ((IPEndPoint)proxy.LocalEndpoint).Port;
            proxySettings.UserName = userName;
            proxySettings.Password = password;
            NetworkManager.Current.IsTcp = true;
            string saved = NetworkManager.Current.ExportConfig().ToString();
            proxySettings.IsEnabled = false;
            proxySettings.Category = ProxyCategory.None;
            NetworkManager.Current.IsTcp = false;

            NetworkManager.Current.ImportConfig(XElement.Parse(saved));
            NetworkManager.Current.CreateProxyProvider();
        }

        private static byte[] Read(NetworkStream stream, int count)
        {
            var bytes = new byte[count];
            for (int read = 0; read < count; read += stream.Read(bytes, read, count - read)) { }
            return bytes;
        }

        [Fact]
        public void TheGmsProxyHandlerTakesTheSavedProxyAndLetsTheServiceChooseWithoutOne()
        {
            UseProxy(ProxyCategory.Socket5, "ann", "pw");
            var socks = new Weldalio.Sdk.Custom.CostomProxy().ProxyInfo;
            Assert.Equal(CSharpGMS.defines.ProxyType.Socks5, socks.ConnectProxyType);
            Assert.Equal(((IPEndPoint)proxy.LocalEndpoint).Port, (int)socks.Port);
            Assert.Equal("ann", socks.Account);

            UseProxy(ProxyCategory.Http, "", "");
            Assert.Equal(CSharpGMS.defines.ProxyType.HTTP, new Weldalio.Sdk.Custom.CostomProxy().ProxyInfo.ConnectProxyType);
            UseProxy(ProxyCategory.None, "", "");
            Assert.Equal(CSharpGMS.defines.ProxyType.Auto, new Weldalio.Sdk.Custom.CostomProxy().ProxyInfo.ConnectProxyType);
        }

        [Fact]
        public async Task SavedSocks5SettingsConnectThroughTheProxyWithUserAndPassword()
        {
            UseProxy(ProxyCategory.Socket5, "ann", "pw");
            Assert.True(NetworkManager.Current.IsTcp);
            Assert.Equal(ProxyCategory.Socks5, ProxyProvider.Current.Category);

            Task<byte[]> serve = Task.Factory.StartNew(() =>
            {
                using (var peer = proxy.AcceptTcpClient())
                {
                    var stream = peer.GetStream();
                    var greeting = Read(stream, 4);
                    stream.Write(new byte[] { 5, 2 }, 0, 2);
                    var auth = Read(stream, 8);
                    stream.Write(new byte[] { 1, 0 }, 0, 2);
                    var connect = Read(stream, 4 + 1 + "quote.example".Length + 2);
                    stream.Write(new byte[] { 5, 0, 0, 1, 127, 0, 0, 1, 0, 80 }, 0, 10);
                    stream.Write(new byte[] { 42 }, 0, 1);
                    return greeting.Concat(auth).Concat(connect).ToArray();
                }
            }, TaskCreationOptions.LongRunning);

            using (var client = await ProxyProvider.Current.CreateTCPConnection("quote.example", 8601, 30000))
            {
                Assert.True(client.Connected);
                Assert.Equal(42, client.GetStream().ReadByte());
            }
            var expected = new byte[] { 5, 2, 0, 2, 1, 3, (byte)'a', (byte)'n', (byte)'n', 2, (byte)'p', (byte)'w', 5, 1, 0, 3, 13 }
                .Concat(Encoding.ASCII.GetBytes("quote.example")).Concat(new byte[] { 8601 >> 8, 8601 & 0xFF });
            Assert.Equal(expected, await serve);
        }

        [Fact]
        public async Task RefusedTunnelsFailAndAnUnknownCategoryIsNotRead()
        {
            UseProxy(ProxyCategory.Http, "", "");
            Task<string> serve = Task.Factory.StartNew(() =>
            {
                using (var peer = proxy.AcceptTcpClient())
                {
                    var reader = new StreamReader(peer.GetStream(), Encoding.ASCII);
                    var line = reader.ReadLine();
                    while (reader.ReadLine() != string.Empty) { }
                    var refusal = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\n\r\n");
                    peer.GetStream().Write(refusal, 0, refusal.Length);
                    return line;
                }
            }, TaskCreationOptions.LongRunning);
            var error = await Assert.ThrowsAsync<IOException>(() => ProxyProvider.Current.CreateTCPConnection("10.1.2.3", 443, 30000));
            Assert.Contains("403", error.Message);
            Assert.Equal("CONNECT 10.1.2.3:443 HTTP/1.1", await serve);

            Assert.Throws<ArgumentException>(() => ProxyManager.Current.ImportConfig(XElement.Parse(
                "<ProxyManager IsEnabled='true' Category='Socks6' Host='h' Port='1' UserName='' Password='' />")));
        }
    }
}
