using System.Xml.Linq;
using Weldalio.Core;
using Weldalio.Core.Proxy;
using Weldalio.Widgets;
using Xunit;

namespace Weldalio.Tests.Widgets
{
    /// <summary>
    /// The login box's network settings form (NetworkSettingsWidget's values): OK writes them into
    /// the proxy settings, which the login box then turns into the proxy that connections take.
    /// The settings are process-wide, so each test leaves the proxy off.
    /// </summary>
    [Collection(ProxySettingsCollection.Name)]
    public class NetworkSettingsFormTests : System.IDisposable
    {
        public void Dispose()
        {
            NetworkManager.Current.ImportConfig(XElement.Parse(
                "<NetworkManager><ProxyManager IsEnabled='false' Category='None' Host='' Port='0' UserName='' Password='' /></NetworkManager>"));
            NetworkManager.Current.CreateProxyProvider();
        }

        [Fact]
        public void A_proxy_taken_on_OK_is_the_one_connections_go_through_and_shows_again_on_the_next_open()
        {
            var form = NetworkSettingsForm.From(ProxyManager.Current);
            form.Category = ProxyCategory.Socks5;
            form.Host = " 127.0.0.1 ";
            form.Port = "1080";
            form.UserName = "user";

            Assert.Null(form.ApplyTo(ProxyManager.Current));
            NetworkManager.Current.CreateProxyProvider();

            Assert.True(ProxyProvider.Current.ProxyEnabled);
            Assert.Equal(ProxyCategory.Socks5, ProxyProvider.Current.Category);
            Assert.Equal("127.0.0.1", ProxyProvider.Current.Host.HostName);
            Assert.Equal(1080, ProxyProvider.Current.Host.Port);
            Assert.True(ProxyProvider.Current.CredentialsEnable);
            var again = NetworkSettingsForm.From(ProxyManager.Current);
            Assert.Equal(ProxyCategory.Socks5, again.Category);
            Assert.Equal("1080", again.Port);

            again.Category = ProxyCategory.None;
            again.Port = "not read";
            Assert.Null(again.ApplyTo(ProxyManager.Current));
            Assert.False(ProxyManager.Current.IsEnabled);
            Assert.Equal(ProxyCategory.None, NetworkSettingsForm.From(ProxyManager.Current).Category);
        }

        [Fact]
        public void A_proxy_without_address_or_with_a_bad_port_is_refused_and_changes_nothing()
        {
            var form = new NetworkSettingsForm { Category = ProxyCategory.Http, Host = "proxy.local", Port = "70000" };
            Assert.NotNull(form.ApplyTo(ProxyManager.Current));
            form.Port = "8080";
            form.Host = " ";
            Assert.NotNull(form.ApplyTo(ProxyManager.Current));

            Assert.False(ProxyManager.Current.IsEnabled);
            Assert.Equal(ProxyCategory.None, ProxyManager.Current.Category);
        }
    }

    /// <summary>
    /// Tests that set the process-wide proxy settings run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ProxySettingsCollection
    {
        public const string Name = "Proxy settings";
    }
}
