/*
 * Resolves host names to one IP address for connections, keeping results in a process-wide,
 * thread-safe cache for five minutes and preferring IPv4 over IPv6. ResolveAsync is the cached
 * path. ResolveAlternativeAsync does an uncached lookup for one chosen address family. Clear or
 * ClearAll drop entries so the next ResolveAsync looks the name up again.
 */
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

internal static class DnsCache
{
    private class CacheEntry
    {
        public IPAddress IpAddress { get; set; }
        public DateTime ExpiryTime { get; set; }
    }

    /// <summary>
    /// Keyed by the host string exactly as passed in, so names that differ only in case get
    /// separate entries. Concurrent resolves of the same host may both look it up, and the last
    /// write replaces the entry.
    /// </summary>
    private static readonly ConcurrentDictionary<string, CacheEntry> _cache = new();
    private static readonly TimeSpan _defaultTtl = TimeSpan.FromMinutes(5);

    public static async Task<IPAddress> ResolveAsync(string host)
    {
        // 首先尝试解析为IP地址
        if (IPAddress.TryParse(host, out var directIp))
            return directIp;

        // 检查缓存
        if (_cache.TryGetValue(host, out var entry))
        {
            // Expiry is checked against DateTimeService.ServerTime, the same clock used to set it
            // below. An expired entry is removed and the name is looked up afresh.
            if (DateTimeService.ServerTime < entry.ExpiryTime)
                return entry.IpAddress;
            Clear(host);
        }

        // 执行DNS解析
        var hostEntry = await Dns.GetHostEntryAsync(host);

        // 优先使用IPv4，如果没有则使用IPv6，确保连接的稳定性
        var ipv4Address = hostEntry.AddressList
            .FirstOrDefault(addr => addr.AddressFamily == AddressFamily.InterNetwork);

        // Example: a host answering with one IPv6 and one IPv4 address yields the IPv4 one, even
        // when the IPv6 address comes first in the list.
        if (ipv4Address != null)
        {
            LogHelper.Quote.LogDebug($"DNS resolved {host} to IPv4: {ipv4Address}");
            _cache[host] = new CacheEntry
            {
                IpAddress = ipv4Address,
                ExpiryTime = DateTimeService.ServerTime.Add(_defaultTtl)
            };
            return ipv4Address;
        }

        // 如果没有IPv4，则使用第一个IPv6地址
        var ipv6Address = hostEntry.AddressList
            .FirstOrDefault(addr => addr.AddressFamily == AddressFamily.InterNetworkV6);

        if (ipv6Address != null)
        {
            LogHelper.Quote.LogWarn($"DNS resolved {host} to IPv6 (no IPv4 available): {ipv6Address}");
            _cache[host] = new CacheEntry
            {
                IpAddress = ipv6Address,
                ExpiryTime = DateTimeService.ServerTime.Add(_defaultTtl)
            };
            return ipv6Address;
        }

        // Reached when the lookup returns addresses of neither family. Errors from
        // Dns.GetHostEntryAsync are not caught here and reach the caller.
        throw new Exception($"No IP address (IPv4 or IPv6) found for host: {host}");
    }

    /// <summary>
    /// 强制获取指定类型的IP地址（用于IPv4/IPv6切换）
    /// </summary>
    public static async Task<IPAddress> ResolveAlternativeAsync(string host, AddressFamily preferredFamily)
    {
        // 直接IP检查
        if (IPAddress.TryParse(host, out var directIp))
        {
            // A literal address of the other family gives null, e.g. "::1" with InterNetwork.
            // Nothing in this method reads or writes the cache.
            return directIp.AddressFamily == preferredFamily ? directIp : null;
        }

        try
        {
            var hostEntry = await Dns.GetHostEntryAsync(host);
            var alternativeAddress = hostEntry.AddressList
                .FirstOrDefault(addr => addr.AddressFamily == preferredFamily);

            if (alternativeAddress != null)
            {
                var ipType = preferredFamily == AddressFamily.InterNetwork ? "IPv4" : "IPv6";
                LogHelper.Quote.LogInfo($"DNS resolved alternative {host} to {ipType}: {alternativeAddress}");
            }

            return alternativeAddress;
        }
        catch (Exception ex)
        {
            LogHelper.Quote.LogError($"Failed to resolve alternative address for {host}: {ex.Message}");
            return null;
        }
    }

    public static void Clear(string host) => _cache.TryRemove(host, out _);
    public static void ClearAll() => _cache.Clear();
}
