/*
 * These JSON models describe host notifications, security switches and trade-server lists.
 * BlazerService.RegisteTradeInfo deserializes TradeAddress, and ParseTradeAddresses turns its
 * items into login servers.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZenveFen.NET.SDK
{
    public class HostNotificationData : BlazerJsonModeBase<HostNotificationData>
    {
        [System.Text.Json.Serialization.JsonPropertyName("instanceId")]
        public ulong InstanceId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("type")]
        public HostNoticationType Type { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("data")]
        public NotificationData Data { get; set; }
    }

    public class SwitchSecurityMode : BlazerJsonModeBase<SwitchSecurityMode>
    {
        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public string Code { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("market")]
        public string Market { get; set; }
    }

    public class NotificationData
    {
        [System.Text.Json.Serialization.JsonPropertyName("code")]
        public string Code { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("market")]
        public string Market { get; set; }
    }


    public class TradeAddress
    {
        /// <summary>
        /// Read from the JSON key TradeAddress. It stays null when that key is absent.
        /// </summary>
        [JsonPropertyName("TradeAddress")]
        public IEnumerable<TradeAddressItem> TradeAddresses { get; set; } = null;
    }

    /// <summary>
    /// These properties have no JsonPropertyName attribute, so JSON keys must match the C# names
    /// exactly, since matching is case-sensitive by default.
    /// </summary>
    public class TradeAddressItem
    {
        public string Name { get; set; } = null;

        public string Address { get; set; } = null;

        /// <summary>
        /// Kept as text. ParseTradeAddresses leaves the endpoint port unset when this is not an
        /// integer.
        /// </summary>
        public string Port { get; set; } = null;

        /// <summary>
        /// A comma-separated list of ServerPermission names. Items whose strings are exactly equal
        /// are grouped into one server.
        /// </summary>
        public string Permission { get; set; } = null;
    }
}
