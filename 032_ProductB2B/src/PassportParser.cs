/*
 * Resolves service addresses named by the passport configuration to endpoints that answer, and
 * holds the configuration types that PassportParser deserializes. DomainNameParser is a lazily
 * created singleton that takes the HttpDomainServer lists from PassportParser.Current on first
 * access and shuffles each list. StartInit then rewrites several configured web URLs in place
 * through GetIpPortByUrl, which matches a URL's host, probes the listed endpoints over TCP and
 * builds a URL from the chosen entry. HttpDomainServer keeps a wrapping cursor into its list
 * between calls. AppPath and LoginConfiguration supply folder paths and a cached debug flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;

namespace Product.B2B
{
    /// <summary>
    /// Every path is recomputed on each read from the directory of the entry assembly.
    /// </summary>
    public static class AppPath
    {
        public static string ExeFilePath => Assembly.GetEntryAssembly().Location;

        public static string ExeEntryFolder => new FileInfo(ExeFilePath).DirectoryName;

        public static string UserPublicFolder => Path.Combine(ExeEntryFolder, "users", "public");

        public static string TempCacheFolder => Path.Combine(ExeEntryFolder, "Cache");

        /// <summary>
        /// A failure to create the folder is swallowed and the path is returned anyway, so the
        /// caller cannot tell from the result whether the folder exists.
        /// </summary>
        public static string GetAndMakeSureFolderCreated(string folder)
        {
            if (!Directory.Exists(folder))
            {
                try
                {
                    Directory.CreateDirectory(folder);
                } catch { }
            }

            return folder;
        }
    }

    /// <summary>
    /// One host name and its candidate endpoints; CurrentIndex marks the entry that the last
    /// resolution settled on and is where the next search starts.
    /// </summary>
    public class HttpDomainServer
    {
        public List<IpConfig> IpList { get; set; }

        public string Host { get; set; }

        private volatile int _currentIndex = 0;

        /// <summary>
        /// Keeps the cursor inside the list: with 3 entries, setting 3 stores 0, so CurrentIndex++
        /// from 2 wraps to 0; a null list always reads as 0.
        /// </summary>
        public int CurrentIndex
        {
            get
            {
                if (IpList == null)
                {
                    return 0;
                }

                // Also resets the stored value when entries were removed after the cursor was set
                // past the new end.
                if (_currentIndex >= IpList.Count)
                {
					_currentIndex = 0;
                }

                return _currentIndex;
			}

            set
            {
	            if (IpList == null)
	            {
		            _currentIndex = 0;
		            return;
	            }

	            _currentIndex = value >= IpList.Count ? 0 : value;
			}
		}
    }

    /// <summary>
    /// Type decides the scheme put in front of a resolved URL; entries of type None get no scheme
    /// and are the only ones GetIpsPortsByAddress returns.
    /// </summary>
    public class IpConfig
    {
        public string IP { get; set; }

        public string Port { get; set; }

        /// <summary>
        /// Read from and written as the enum member's name in JSON rather than its number.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ServerType Type { get; set; }
    }

    public class DomainNameParser
    {
        private static readonly object _locked = new();

        private static volatile DomainNameParser _current = null;

        /// <summary>
        /// Double-checked locking on the volatile field creates at most one instance even when
        /// first read from several threads.
        /// </summary>
        public static DomainNameParser Instance
        {
	        get
	        {
		        if (_current == null)
		        {
			        lock (_locked)
			        {
				        if (_current == null)
				        {
					        _current = new DomainNameParser();
				        }
			        }
		        }

		        return _current;
	        }
        }

        private readonly List<HttpDomainServer> _httpDomainServer;

        /// <summary>
        /// Reads PassportParser.Current once, so the singleton keeps the host lists of whichever
        /// configuration is current at first access; with no lists, _httpDomainServer stays null
        /// and both lookup methods hand their input back unchanged.
        /// </summary>
        private DomainNameParser()
        {
	        try
	        {
		        List<HttpDomainServer> httpDomainServer = PassportParser.Current.HttpDomainServer;
				if (httpDomainServer == null || httpDomainServer.Count == 0)
				{
					return;
				}

				foreach (var item in httpDomainServer)
				{
					// Each list is replaced by a shuffled copy, so the entry that CurrentIndex 0
					// points to differs from run to run.
					item.IpList = item.IpList == null ? null : RandomSortList(item.IpList);
				}

				_httpDomainServer = httpDomainServer;
			}
	        catch (Exception ex)
	        {
		        Logger.Warning("DomainNameParser 构造函数异常：" + ex.Message, true);
	        }
        }

        private bool IsInit { get; set; } = false;

		/// <summary>
		/// Only the first call runs Init; Init's task is not awaited, so this returns before the
		/// URLs have been rewritten.
		/// </summary>
		public void StartInit()
		{
			if (IsInit) { return; }

			IsInit = true;

			Init();
		}

        /// <summary>
        /// Rewrites each configured URL in place, one after another, each taking its own probe
        /// round; the version check address goes into ProductInfo.Current.CheckUrl instead.
        /// </summary>
        private async Task Init()
        {
	        var checkVersion = PassportParser.Current.CheckVersion;
	        if (checkVersion != null)
				ProductInfo.Current.CheckUrl = await GetIpPortByUrl(checkVersion.Url);

			var market = PassportParser.Current.FinancialMarket;
			if (market != null)
			{
				market.WebURL = await GetIpPortByUrl(market.WebURL);
				market.LoginURL = await GetIpPortByUrl(market.LoginURL);
			}

			var csService = PassportParser.Current.CustomerService;
			if (csService != null)
				csService.WebURL = await this.GetIpPortByUrl(csService.WebURL);

			var iwenGu = PassportParser.Current.IWenGuServer;
			if (iwenGu != null)
				iwenGu.URL = await this.GetIpPortByUrl(iwenGu.URL);

			var netHall = PassportParser.Current.NetHall;
			if (netHall != null)
				netHall.WebURL = await this.GetIpPortByUrl(netHall.WebURL);

			var subscribeLevel2 = PassportParser.Current.SubscribeLevel2;
			if (subscribeLevel2 != null)
				subscribeLevel2.WebURL = await this.GetIpPortByUrl(subscribeLevel2.WebURL);
		}

        private List<T> RandomSortList<T>(List<T> list)
        {
	        // Sorting on a fresh Guid per element gives a random order and leaves the original
	        // list untouched.
	        return list.OrderBy(_ => Guid.NewGuid()).ToList();
        }

        private bool TryParseUrl(out string domainName, out string path, in string url)
        {
            domainName = string.Empty;
            path = string.Empty;

	        try
	        {
		        string address = null;
		        if (string.IsNullOrWhiteSpace(url))
		        {
			        return false;
		        }

		        if (url.StartsWith("http://")) { address = url.Remove(0, "http://".Length); }

		        if (url.StartsWith("https://")) { address = url.Remove(0, "https://".Length); }

		        // With neither prefix, address is still null here and the URL is used as it
		        // stands.
		        if (string.IsNullOrWhiteSpace(address)) { address = url; }

		        int tempIndex = address.IndexOf("/");
		        tempIndex = tempIndex < 0 ? address.Length : tempIndex;

		        domainName = address.Substring(0, tempIndex);
		        if (string.IsNullOrWhiteSpace(domainName))
		        {
			        return false;
		        }

		        // Path keeps its leading '/', or is empty when the URL has no path.
		        path = address.Remove(0, domainName.Length);
		        return true;
	        }
	        catch (Exception ex)
	        {
		        Logger.Warning("域名解析，解析URL异常：" + ex.Message, true);
		        return false;
	        }
		}

        /// <summary>
        /// Starts a connection attempt to every endpoint at once, waits for all of them, and
        /// returns the sorted positions in serverInfos of those that connected; null for an empty
        /// list.
        /// </summary>
        private async Task<List<int>> GetConnectedServer(List<ServerInfo> serverInfos)
        {
	        if (serverInfos == null || serverInfos.Count == 0)
	        {
		        return null;
	        }

	        List<Task<System.Net.Sockets.TcpClient>> connectTaskList = new();

	        foreach (var serverInfo in serverInfos)
	        {
		        var task = GreateTcpConnection(serverInfo.ip, serverInfo.port);
		        connectTaskList.Add(task);
			}

	        var result = await Task.WhenAll(connectTaskList.Where(item => item != null));

	        var sortList = new List<int>();
	        foreach (var tcpClient in result)
	        {
		        if (tcpClient != null && tcpClient.Connected)
		        {
			        // Finds the task that produced this client by reference, so the position
			        // reported is the endpoint's position in the input list.
			        var finishedOne = connectTaskList.FirstOrDefault(item =>
				        item != null && object.ReferenceEquals(item.Result, tcpClient));
			        sortList.Add(connectTaskList.IndexOf(finishedOne));

			        try
			        {
				        // The connection only proves that the endpoint can be reached and is
				        // closed at once.
				        tcpClient.Close();
                    }
			        catch (Exception ex)
			        {
				        Logger.Warning("域名解析，关闭tcp连接异常：" + ex.Message, true);
			        }
				}
	        }

	        sortList.Sort();
	        return sortList;
        }

        /// <summary>
        /// Returns null when the port is not an integer or when the attempt throws, which
        /// GetConnectedServer counts as not connected.
        /// </summary>
        private async Task<System.Net.Sockets.TcpClient> GreateTcpConnection(string ip, string port)
        {
	        try
	        {
		        if (int.TryParse(port, out var intPort))
		        {
			        return await Weldalio.Core.Proxy.ProxyProvider.Current.CreateTCPConnection(ip, intPort, 1000);
		        }
		        return null;
	        }
	        catch (Exception ex)
	        {
		        Logger.Warning("域名解析，创建TCP请求Task异常：" + ex.Message, true);
		        return null;
	        }
        }

        /// <summary>
        /// Returns the URL with its host replaced by a reachable endpoint of the matching
        /// HttpDomainServer, or the URL unchanged whenever no list, no host match, no usable entry
        /// or no probe result is available. isGetNew moves the cursor past the current entry;
        /// otherwise the current entry is kept if it still connects.
        /// </summary>
        public async Task<string> GetIpPortByUrl(string url, bool isGetNew = false)
        {
	        if (_httpDomainServer == null || string.IsNullOrWhiteSpace(url))
	        {
		        return url;
	        }

	        string domainName = null, path = null;
	        if (!TryParseUrl(out domainName, out path, url))
	        {
		        return url;
			}

	        HttpDomainServer domainServer = _httpDomainServer.FirstOrDefault(item => item.Host.Equals(domainName));
	        if (domainServer == null)
	        {
		        return url;
	        }

	        List<ServerInfo> ipsPorts = new();
	        List<int> indexs;
	        // Locking on the HttpDomainServer serializes list changes and cursor moves with other
	        // calls for the same host; the lock is not held while probing.
	        lock (domainServer)
	        {
		        // At least one entry must have a type other than None, since only such entries can
		        // be picked below.
		        if (domainServer.IpList == null || domainServer.IpList.Count == 0 || !domainServer.IpList.Any(item => !item.Type.Equals(ServerType.None)))
		        {
			        return url;
		        }

		        // Entries with a blank IP are left out of ipsPorts and then removed from IpList,
		        // keeping each probe position equal to the same entry's position in IpList, which
		        // the cursor loops below index by.
		        var clearList = new List<IpConfig>();
		        foreach (var server in domainServer.IpList)
		        {
			        if (string.IsNullOrWhiteSpace(server.IP))
			        {
				        clearList.Add(server);
				        continue;
			        }

			        if (string.IsNullOrWhiteSpace(server.Port) && !(server.Type.Equals(ServerType.None)))
			        {
				        var defaultPort = server.Type.Equals(ServerType.Https) ? 443 : 80;
				        // Written back into the shared entry: a blank port on an Https entry
				        // becomes "443" and on any other non-None type "80"; a None entry with a
				        // blank port cannot be probed and never counts as connected.
				        server.Port = defaultPort.ToString();
			        }

			        ipsPorts.Add(new ServerInfo { ip = server.IP, port = server.Port });
		        }

		        foreach (var server in clearList)
		        {
			        domainServer.IpList.Remove(server);
		        }

		        if (ipsPorts.Count == 0)
		        {
			        return url;
		        }
	        }

            indexs = null;
	        try
	        {
		        indexs = await GetConnectedServer(ipsPorts);
			} catch { return url; }

			if (indexs == null)
	        {
		        return url;
	        }

			lock (domainServer)
			{
				try
				{
					// Advances before testing, so the entry in use is tested last. If no entry
					// qualifies, both loops end back on the starting index after Count steps, and
					// with no connected endpoints neither loop runs; either way the current entry
					// is returned.
					if (indexs.Count > 0 && isGetNew)
					{
						for (int i = 0; i < domainServer.IpList.Count; i++)
						{
							domainServer.CurrentIndex++;
							if (indexs.IndexOf(domainServer.CurrentIndex) >= 0 && !domainServer.IpList[domainServer.CurrentIndex].Type.Equals(ServerType.None))
						{
								break;
							}
						}
					}
					else if (indexs.Count > 0)
					{
						for (int i = 0; i < domainServer.IpList.Count; i++)
						{
							if (indexs.IndexOf(domainServer.CurrentIndex) >= 0 && !domainServer.IpList[domainServer.CurrentIndex].Type.Equals(ServerType.None))
							{
								break;
							}
							domainServer.CurrentIndex++;
						}
					}

					var finializedIp = domainServer.IpList[domainServer.CurrentIndex];
					var portSuffix = string.IsNullOrWhiteSpace(finializedIp.Port) ? string.Empty : ":" + finializedIp.Port;
					var protocolPrefix = finializedIp.Type.Equals(ServerType.None) ? string.Empty : (finializedIp.Type.ToString().ToLower() + "://");

					var ipv4 = $"{protocolPrefix}{finializedIp.IP}{portSuffix}{path}";
					var ipv6 = $"{protocolPrefix}[{finializedIp.IP}]{portSuffix}{path}";

					return System.Net.IPAddress.TryParse(finializedIp.IP, out var address) && address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ? ipv6 : ipv4;
                }
				catch (Exception ex)
				{
					Logger.Warning("域名解析，返回可连接URL异常：" + ex.Message, true);
					return url;
				}
			}
        }

		/// <summary>
		/// Lists the no-scheme endpoints of the host in address, each falling back to the given
		/// port when its own is blank. When there is nothing to look up, or the host or list is
		/// missing or empty, the single input pair is returned instead. A host whose entries all
		/// have a scheme yields an empty list.
		/// </summary>
		public List<ServerInfo> GetIpsPortsByAddress(in string address, in string port)
        {
			List<ServerInfo> results = new List<ServerInfo>
			{
				new() { ip = address, port = port }
			};
			if (_httpDomainServer == null || string.IsNullOrWhiteSpace(address))
	        {
		        return results;
			}

			string defaultPort = port;

            if (!TryParseUrl(out var domainName, out var path, address))
	        {
		        return results;
			}

	        var domainServer = _httpDomainServer.FirstOrDefault(item => item.Host.Equals(domainName));
	        if (domainServer == null || domainServer.IpList == null) { return results; }

	        if (domainServer.IpList.Count == 0) { return results; }

	        results.Clear();
	        results = domainServer.IpList
		        .Where(item => !string.IsNullOrWhiteSpace(item.IP) && item.Type.Equals(ServerType.None))
		        .Select(item => new ServerInfo
		        {
			        ip = item.IP, 
			        port = string.IsNullOrWhiteSpace(item.Port) ? defaultPort : item.Port
		        })
		        .ToList();

	        return results;
		}
    }

    internal class LoginConfiguration
    {
        internal static bool IsGuestLoginB2c()
        {
            if (_IsGuestLoginB2c == null)
            {
                // The flag is true only when the Debug/GuestLoginNoCheck element has
                // enable="true"; a missing element gives false. It is read once, and later changes
                // to the configuration are not seen.
                _IsGuestLoginB2c =
                    DataCenterConfiger.Element("Debug")
                        ?.Element("GuestLoginNoCheck")
                        ?.Attribute("enable")
                        ?.Value == "true";
            }

            return _IsGuestLoginB2c.Value;
        }

        private static bool? _IsGuestLoginB2c;

        private static System.Xml.Linq.XElement _DataCenterConfiger;

        private static System.Xml.Linq.XElement DataCenterConfiger =>
            _DataCenterConfiger ?? (_DataCenterConfiger = DataCenter.Current.ConfigXml);
    }

    public class QuoteserverName
    {
        public string V2Name { get; set; }
        public string V3Name { get; set; }
    }

    public class Notificationserver
    {
        public string URL { get; set; }

        public string Address { get; set; }

        public string Port { get; set; }
    }

    public class Cbasserver
    {
        public string URL { get; set; }

        public string AppKey { get; set; }
    }

    public class UnifiedAuthServer
    {
        public string URL { get; set; }
    }

    public class CheckVersion
    {
        public string Url { get; set; }
    }

    public class Selfstockserver
    {
        public string URL { get; set; }

        public string Version { get; set; }
    }

    public class Iwenguserver
    {
        public string URL { get; set; }
        public string Type { get; set; }
        public string Search { get; set; }
    }

    public class Tcpclientserver
    {
        public string GuestUid { get; set; }
        public string StationType { get; set; }
        public string AppCode { get; set; }
    }

    public class Accountformatserver
    {
        public string AccountFormat { get; set; }
    }

    /// <summary>
    /// WebURL and LoginURL are rewritten in place by DomainNameParser's Init.
    /// </summary>
    public class Financialmarket : IPassportWebConfig
    {
        public string AppId { get; set; }

        public string WebURL { get; set; }

        public string LoginURL { get; set; }
    }

    public class NetHall : IPassportWebConfig
    {
        public string WebURL { get; set; }
    }

    public class NoticeSpecial : IPassportWebConfig
    {
        public string WebURL { get; set; }
    }

    public class CustomerService : IPassportWebConfig
    {
        public string WebURL { get; set; }
    }

    public class SubscribeLevel2
    {
        public string WebURL { get; set; }
    }

    public class Quoteserverv2
    {
        public string Address { get; set; }

        public string Port { get; set; }

        public string DisplayName { get; set; }

        public string ServerTag { get; set; }
    }

    public class Quoteserverv3
    {
        public string Address { get; set; }

        public string Port { get; set; }

        public string DisplayName { get; set; }

        public string ServerTag { get; set; }
    }

    /// <summary>
    /// The configuration that the signed-in user's passport carries: the servers and web pages
    /// named for this user. <see cref="ParseRspContent"/> reads a passport ('|'-separated
    /// key=value entries; the configuration is its M_ServerInfoJson entry: URL-encoded Base64 of
    /// UTF-8 JSON, each entry under the name of its property here) and makes its configuration the
    /// current one; until a passport is read every entry is null, so the pages and services keep
    /// their own defaults.
    /// </summary>
    public class PassportParser
    {
        /// <summary>
        /// JSON names match property names regardless of case.
        /// </summary>
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public static PassportParser Current { get; private set; } = new PassportParser();

        public List<HttpDomainServer> HttpDomainServer { get; set; }

        public Dictionary<string, string> HttpClientServer { get; set; }

        public Tcpclientserver TcpClientServer { get; set; }

        public Notificationserver NotificationServer { get; set; }

        public Middleserver MiddleServer { get; set; }

        public Cbasserver BratenorServer { get; set; }

        public CheckVersion CheckVersion { get; set; }

        public Financialmarket FinancialMarket { get; set; }

        public CustomerService CustomerService { get; set; }

        public NetHall NetHall { get; set; }

        public PassportWebConfig Business { get; set; }

        public PassportWebConfig EtfZone { get; set; }

        public Iwenguserver IWenGuServer { get; set; }

        public SubscribeLevel2 SubscribeLevel2 { get; set; }

        public NoticeSpecial NoticeSpecial { get; set; }

        /// <summary>
        /// Reads the configuration of the passport that the sign-in's reply carries and hands the
        /// passport on as it came. A passport with no configuration entry, or one that does not
        /// read, leaves the current configuration.
        /// </summary>
        public static string ParseRspContent(string content)
        {
            // Only pieces that split into exactly two parts on '=' are considered; where several
            // carry the configuration, the last one wins.
            var entry = (content ?? string.Empty).Split('|').Select(it => it.Split('='))
                .LastOrDefault(it => it.Length == 2 && it[0] == "M_ServerInfoJson");
            if (entry == null)
            {
                return content;
            }

            try
            {
                // The whole configuration is replaced, and a null result keeps the old one;
                // objects taken from the old configuration earlier, such as DomainNameParser's
                // lists, keep referring to it. Exceptions other than the two caught here reach the
                // caller.
                Current = JsonSerializer.Deserialize<PassportParser>(Utility.Instance.DecodeServerInfo(entry[1]), _options) ?? Current;
            }
            catch (Exception ex) when (ex is JsonException || ex is FormatException)
            {
                Logger.Warning("passport configuration not read: " + ex.Message);
            }

            return content;
        }
    }

    /// <summary>
    /// The middle server of the passport: its address and the paths of its services (each
    /// appended to the address; null where the passport gives none, so the caller's default path
    /// is used).
    /// </summary>
    public class Middleserver
    {
        /// <summary>
        /// The service paths below are appended to this value as they stand, with no separator
        /// added.
        /// </summary>
        public string URL { get; set; }

        public string ApplicationID { get; set; }

        public string ConfigurationCenterUrl { get; set; }

        public string FeedBackUrl { get; set; }

        public string AnnouncementRequestUrl { get; set; }

        public string AnnouncementLinkUrl { get; set; }

        public string OperationPositionUrl { get; set; }
    }

    /// <summary>
    /// A web page of the shell whose address the passport gives.
    /// </summary>
    public class PassportWebConfig : IPassportWebConfig
    {
        public string WebURL { get; set; }
    }
}
