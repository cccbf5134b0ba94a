using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;

namespace Weldalio.Util;

internal static class HttpClientFactory
{
    /// <summary>
    /// One shared client per timeout value, so each timeout keeps its own connection pool.
    /// </summary>
    private static readonly ConcurrentDictionary<int, HttpClient> _clientCache = new();

    public static HttpClient GetOrCreateClient(int timeout = 4000)
    {
        // GetOrAdd may run CreateClient twice under a race; only one client is kept.
        return _clientCache.GetOrAdd(timeout, CreateClient);
    }

    private static HttpClient CreateClient(int timeout)
    {
#if NETCOREAPP
        var handler = new SocketsHttpHandler
        {
            // 自定义连接回调，支持IPv6自动fallback
            ConnectCallback = ConnectCallbackAsync,
            
            // 连接池配置
            PooledConnectionLifetime = TimeSpan.FromMinutes(5),
            PooledConnectionIdleTimeout = TimeSpan.FromMinutes(2),
            
            // 自动解压缩
            AutomaticDecompression = DecompressionMethods.All,
            
            // 重定向设置
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 10,
            MaxConnectionsPerServer = 10,
            
            // 不使用Cookie
            UseCookies = false
        };
#else
        // .NET Framework has no SocketsHttpHandler: this handler keeps the redirect, decompression,
        // cookie and pool settings, and connects through the system's own address choice, without
        // the IPv6 fallback callback below.
        var handler = new HttpClientHandler
        {
            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
            AllowAutoRedirect = true,
            MaxAutomaticRedirections = 10,
            MaxConnectionsPerServer = 10,
            UseCookies = false
        };
#endif

        var client = new HttpClient(handler)
        {
            Timeout = TimeSpan.FromMilliseconds(timeout)
        };

        return client;
    }

#if NETCOREAPP
    private static async ValueTask<Stream> ConnectCallbackAsync(SocketsHttpConnectionContext context, CancellationToken cancellationToken)
    {
        // The outer catch only logs; every failure still reaches SocketsHttpHandler.
        try
        {
            // 使用DNS缓存解析
            var primaryAddress = await DnsCache.ResolveAsync(context.DnsEndPoint.Host);

            try
            {
                // 首次尝试使用缓存的地址（设置较短的超时时间）
                return await ConnectToAddressWithTimeoutAsync(primaryAddress, context, timeoutMs: 1500);
            }
            catch (Exception ex) when (ex is SocketException socketEx
                                       && (socketEx.SocketErrorCode == SocketError.NetworkUnreachable
                                           || socketEx.SocketErrorCode == SocketError.HostUnreachable
                                           || socketEx.SocketErrorCode == SocketError.TimedOut)
                                       || ex is OperationCanceledException)
            {
                var host = context.DnsEndPoint.Host;

                // 根据失败的地址类型进行fallback
                var primaryType = primaryAddress.AddressFamily == AddressFamily.InterNetwork ? "IPv4" : "IPv6";
                LogHelper.Quote.LogWarn($"Primary {primaryType} connection failed for {host}, trying alternatives...");

                // 如果主要是IPv4失败，尝试该域名的其他所有IPv4地址
                if (primaryAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    // 清除DNS缓存，强制重新解析
                    DnsCache.Clear(host);

                    // A fresh lookup here is uncached and can throw, which ends the fallback.
                    var hostEntry = await Dns.GetHostEntryAsync(host);
                    var allIPv4 = hostEntry.AddressList
                        .Where(addr => addr.AddressFamily == AddressFamily.InterNetwork)
                        .Where(addr => !addr.Equals(primaryAddress)) // 排除已尝试失败的地址
                        .ToList();

                    // 依次尝试所有其他IPv4地址
                    for (int i = 0; i < allIPv4.Count; i++)
                    {
                        try
                        {
                            LogHelper.Quote.LogInfo($"Trying alternative IPv4 {i + 1}/{allIPv4.Count}: {allIPv4[i]} for {host}");
                            // Each alternative gets its own 1500 ms; the first to connect wins.
                            return await ConnectToAddressWithTimeoutAsync(allIPv4[i], context, timeoutMs: 1500);
                        }
                        catch (Exception altEx)
                        {
                            LogHelper.Quote.LogInfo($"Alternative IPv4 {allIPv4[i]} failed: {altEx.Message}");
                            // 继续尝试下一个IPv4地址
                        }
                    }

                    LogHelper.Quote.LogWarn($"All IPv4 addresses failed for {host}, trying IPv6...");
                    // 所有IPv4地址都失败了，继续尝试IPv6
                }

                // 如果主要是IPv6失败，或者所有IPv4都失败了，尝试获取并连接到备用IP地址族
                var alternateFamily = primaryAddress.AddressFamily == AddressFamily.InterNetwork
                    ? AddressFamily.InterNetworkV6
                    : AddressFamily.InterNetwork;

                var alternativeType = alternateFamily == AddressFamily.InterNetwork ? "IPv4" : "IPv6";

                // After all IPv4 fails, or after IPv6 fails, one address of the other family is
                // tried.
                var alternativeAddress = await DnsCache.ResolveAlternativeAsync(host, alternateFamily);
                if (alternativeAddress != null)
                {
                    // This last attempt uses the request's token instead of a short timeout.
                    return await ConnectToAddressAsync(alternativeAddress, context, cancellationToken);
                }

                // 替代地址也不可用，报告原始错误
                LogHelper.Quote.LogError($"No {alternativeType} address available for {host}, giving up");
                // Rethrows the first failure, not errors from the alternatives.
                throw;
            }
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError($"Failed to connect to {context.DnsEndPoint.Host}:{context.DnsEndPoint.Port} - {ex.Message}");
            throw;
        }
    }
    
    private static async ValueTask<NetworkStream> ConnectToAddressAsync(IPAddress ipAddress, 
        SocketsHttpConnectionContext context, CancellationToken cancellationToken)
    {
        var addressType = ipAddress.AddressFamily == AddressFamily.InterNetwork ? "IPv4" : "IPv6";
        LogHelper.Quote.LogDebug($"Connecting to {context.DnsEndPoint.Host} -> {addressType} {ipAddress}:{context.DnsEndPoint.Port}");
        
        var socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
        {
            NoDelay = true
        };
        
        try
        {
            await socket.ConnectAsync(ipAddress, context.DnsEndPoint.Port, cancellationToken);
        }
        catch
        {
            socket.Dispose();
            throw;
        }
        // The stream owns the socket, so disposing the connection closes it.
        return new NetworkStream(socket, ownsSocket: true);
    }
    
    private static async ValueTask<NetworkStream> ConnectToAddressWithTimeoutAsync(IPAddress ipAddress, 
        SocketsHttpConnectionContext context, int timeoutMs = 1500)
    {
        // The timeout token ends the connect after timeoutMs and is disposed when the method
        // returns.
        using var timeoutCts = new CancellationTokenSource(timeoutMs);
        
        var addressType = ipAddress.AddressFamily == AddressFamily.InterNetwork ? "IPv4" : "IPv6";
        LogHelper.Quote.LogDebug($"Connecting to {context.DnsEndPoint.Host} -> {addressType} {ipAddress}:{context.DnsEndPoint.Port} (timeout: {timeoutMs}ms)");
        
        Socket socket = null;
        try
        {
            socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp)
            {
                NoDelay = true
            };
            
            await socket.ConnectAsync(ipAddress, context.DnsEndPoint.Port, timeoutCts.Token);
            return new NetworkStream(socket, ownsSocket: true);
        }
        catch
        {
            // The socket is disposed on failure because no stream has taken ownership of it.
            socket?.Dispose();
            throw;
        }
    }
    
#endif

    public static void ClearAllClients()
    {
        HttpClient[] clients;
        // Snapshot and clear happen together, then clients are disposed outside the lock.
        lock (_clientCache)
        {
            clients = _clientCache.Values.ToArray();
            _clientCache.Clear();
        }
            
        foreach (var client in clients)
        {
            try
            {
                client?.Dispose();
            }
            catch (Exception ex)
            {
                LogHelper.Quote.LogError($"Error disposing HttpClient: {ex.Message}");
            }
        }
    }
}
