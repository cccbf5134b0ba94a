/*
 * Data shapes exchanged with the service-number watch-list endpoints: two request bodies prefilled
 * with fixed field values, a stock item with value equality, and response wrappers carrying a
 * flag, a message and optional data.
 */
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Product.B2B
{
    public class ServiceNumberDownloadAllRequest
    {
        public string serviceNo { get; set; }
        // 传"GEM"
        public string sysCode { get; set; } = "GEM";

        // 不传，默认
        public long version { get; set; }
        // 传"0"
        public string type { get; set; } = "0";

        // 传"S"
        public string stkType { get; set; } = "S";

        /// <summary>
        /// Filled at construction from the running executable's version, so every request carries
        /// "yhb" followed by that version.
        /// </summary>
        public string businessName { get; set; } = "yhb" + Weldalio.Sdk.Helpers.GetExeVersion();
    }
    public class ServiceNumberSyncRequest
    {
        private const string WATCHLIST = "S";
        private const string SERVICENUMBER = "0";

        public string serviceNo { get; set; }
        // 传"GEM"
        public string sysCode { get; set; } = "GEM";


        // 不传，默认
        public long version { get; set; }

        // 传"0"
        public string type { get; set; } = SERVICENUMBER;

        // 传"S"
        public string stkType { get; set; } = WATCHLIST;

        public string businessName { get; set; } = "yhb" + Weldalio.Sdk.Helpers.GetExeVersion();

        public List<Stockitemlist> stockItemList { get; set; } = new List<Stockitemlist>();
    }
    /// <summary>
    /// Adds custNo to the sync body; all other fields and defaults come from the base class.
    /// </summary>
    public class ServiceNumberSyncRequestForLoginedUser : ServiceNumberSyncRequest
    {
        public string custNo { get; set; }
    }
    /// <summary>
    /// Two items are equal when both Mkt and StkCode match exactly (ordinal, case-sensitive string
    /// comparison). GetHashCode combines the same two fields, so items work in hash sets, as
    /// dictionary keys and with Distinct.
    /// </summary>
    public class Stockitemlist
    {
        public string StkCode { get; set; } = string.Empty;
        public string Mkt { get; set; } = string.Empty;

        public override string ToString()
        {
            return "StkCode:" + StkCode + ",Mkt:" + Mkt;
        }

        public override bool Equals(object obj)
        {
            if (obj is Stockitemlist l)
            {
                return this.Mkt == l.Mkt && this.StkCode == l.StkCode;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(this.Mkt, this.StkCode);
        }
    }
    public class ServiceNemberCommonRespond
    {
        public bool flag { get; set; }
        public string message { get; set; }
    }
    public class ServiceNumberSyncRespond
    {
        [JsonPropertyName("flag")]
        public bool flag { get; set; }
        [JsonPropertyName("message")]
        public string message { get; set; }
        [JsonPropertyName("data")]
        public ServiceNumberSyncRespondData data { get; set; }
    }
    /// <summary>
    /// The attributes map properties to JSON keys that differ in case: hasStockItem starts
    /// lower-case, while Type, Version, ServiceNo and StockItemList start upper-case.
    /// </summary>
    public class ServiceNumberSyncRespondData
    {
        [JsonPropertyName("hasStockItem")]
        public string HasStockItem { get; set; }
        [JsonPropertyName("Type")]
        public string Type { get; set; }
        [JsonPropertyName("Version")]
        public long Version { get; set; }
        [JsonPropertyName("ServiceNo")]
        public string ServiceNo { get; set; }

        [JsonPropertyName("StockItemList")]
        public List<Stockitemlist> StockItemList { get; set; } = new List<Stockitemlist>();

        public override string ToString()
        {
            // Items are joined with ';' through Stockitemlist.ToString, e.g. two items give
            // "StkCode:A,Mkt:X;StkCode:B,Mkt:Y".
            return $"HasStockItem:{HasStockItem},Type:{Type},Version:{Version},ServiceNo:{ServiceNo},StockItemList:{string.Join(";", StockItemList)}";
        }
    }
}
