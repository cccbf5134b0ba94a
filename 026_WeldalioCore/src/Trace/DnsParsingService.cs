/*
 * Collects one DNS or connection record per server IP in a shared static dictionary and drains
 * them as newline-separated JSON for statistics upload. Callers build a record with
 * GetDnsOrConnectInfo, store it with AddConnectInfoLog, and later call GetStatisticInfos, which
 * stamps user fields onto each stored record, serializes it and removes it.
 */
using Weldalio.Core.DataModel.Enum;
using Weldalio.Core.DataModel.Statistic;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Weldalio.Core.Trace
{
    public static class DnsParsingService
    {
        private static ConcurrentDictionary<string, DnsOrConnectInfo> DnsInfoContainer = new ConcurrentDictionary<string, DnsOrConnectInfo>();
        /// <summary>
        /// Keyed by ServerIp, so a later record for the same IP replaces the earlier one; records
        /// with a null or empty ServerIp are dropped.
        /// </summary>
        public static void AddConnectInfoLog(DnsOrConnectInfo connectInfo)
        {
            if (!string.IsNullOrEmpty(connectInfo.ServerIp))
            {
                DnsInfoContainer[connectInfo.ServerIp] = connectInfo;
            }
        }


        public static DnsOrConnectInfo GetDnsOrConnectInfo(BusinessType type, string serverIp, int timeCost, List<IPAddress> iPAddresses, bool canNotUse, string errorCode, string errorMessage, int connErrorCode, string serverMarket, bool isMainHqSession)
        {
            try
            {
                return new DnsOrConnectInfo
                {
                    ServerIp = serverIp,
                    Type = type.ToString(),
                    DnsServerType = DNSType.OperatorDns.ToString(),
                    IpList = string.Join("|", iPAddresses.Select(a => a.ToString())),
                    TimeCost = timeCost,
                    ServerMarket = serverMarket,
                    IsMainHqSession = isMainHqSession ? 1 : 0,
                    CanNotUse = canNotUse ? 1 : 0,
                    ErrCode = errorCode,
                    ErrMessage = errorMessage,
                    ConnectErrCode = connErrorCode
                };
            }
            catch (Exception)
            {
                // Reached when, for example, iPAddresses is null; the empty record has no
                // ServerIp, so AddConnectInfoLog would not store it.
                return new DnsOrConnectInfo();
            }

        }


        public static string GetStatisticInfos(string userIp, string appversion, string userId, bool isLevel2)
        {
            try
            {
                StringBuilder statisticLogString = new StringBuilder();
                // Writes non-ASCII text unescaped.
                JsonSerializerOptions jsonSerializerOptions = new JsonSerializerOptions() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
                // Iterates a snapshot, so records added while serializing are not enumerated here
                // and are kept for the next call.
                var snapshot = DnsInfoContainer.ToList();
                foreach (var item in snapshot.Select(p => p.Value))
                {
                    // Mutates the shared record objects themselves, not copies.
                    item.Xrealip = userIp;
                    item.Cip = userIp;
                    item.AppVer = appversion;
                    item.Uid = userId;
                    item.IsLevel2 = isLevel2 ? 1 : 0;
                    statisticLogString.Append(JsonSerializer.Serialize(item, jsonSerializerOptions)).Append('\n');
                }

                // The key-value Remove deletes an entry only if its value is unchanged, so a
                // record replaced for the same IP during serialization stays stored.
                foreach (var pair in snapshot)
                {
                    ((ICollection<KeyValuePair<string, DnsOrConnectInfo>>)DnsInfoContainer).Remove(pair);
                }
                return statisticLogString.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error("GetStatisticInfos 出现异常：" + ex.Message, true);
                // Records are kept when an exception occurs before the removal loop.
                return null;
            }


        }

    }
}
