/*
 * Data shapes for an IPO information reply: the top-level object holds a list under the JSON key
 * data, and each element carries the fields of one record as strings.
 */
using Weldalio.Core;
using Weldalio.Core.Protocols;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Product.B2B
{
    public class TradeIpoInfoItem
    {
        /// <summary>
        /// This is the only property mapped with JsonPropertyName; the element properties bind by
        /// their own names under whatever serializer options the caller uses.
        /// </summary>
        [JsonPropertyName("data")]
        public List<TradeIpoInfoDataItem> Data { get; set; }
    }
    /// <summary>
    /// Every field is a String, so numeric and date values arrive as text and must be parsed
    /// wherever they are used; a field missing from the reply stays null.
    /// </summary>
    public class TradeIpoInfoDataItem
    {
        public String SEQ { get; set; }
        public String RTIME { get; set; }
        public String STOCKCODE { get; set; }
        public String STOCKNAME { get; set; }
        public String SGCODE { get; set; }
        public String PY { get; set; }
        public String FXSL { get; set; }
        public String FXJG { get; set; }
        public String FXSYL { get; set; }
        public String SGDATE { get; set; }
        public String SGTOP { get; set; }
        public String ZQL { get; set; }
        public String ZQDATE { get; set; }
        public String SSRQ { get; set; }
        public String MZQSHZJ { get; set; }
        public String ISVALID { get; set; }
        public String EARN { get; set; }
        public String ZQH { get; set; }
        public String SCLB { get; set; }
        public String SSDD { get; set; }
        public String COUNT { get; set; }
        public String TZZT { get; set; }
        public String PBCOUNT { get; set; }
        public String PBDATE { get; set; }
        public String PBEARN { get; set; }
        public String YGFXJG { get; set; }
        public String YGFXSYL { get; set; }
        public String YCFXJG { get; set; }
        public String YCFXSYL { get; set; }
        public String YJFXJG { get; set; }
        public String YJFXSYL { get; set; }
        public String YGSGSX { get; set; }
        public String YGZGZQL { get; set; }
        public String YGZGZF { get; set; }
        public String YGWSFX { get; set; }
        public String PBSTATUS { get; set; }
        public String INFO { get; set; }
        public String HYSYL { get; set; }
        public String XJLJBJBS { get; set; }
        public String WSFX { get; set; }
        public String WSZQJGGGR { get; set; }
        public String ZQJKRQ { get; set; }
        public String SJFXSL { get; set; }
        public String MJZJ { get; set; }
        public String YJMJZJ { get; set; }
        public String F123N_STK239 { get; set; }
        public String ISKCB { get; set; }
        public String F078N_STK239 { get; set; }
        public String SRZDF { get; set; }
        public String BREAK_PRICE { get; set; }
        public String CODETYPE { get; set; }
        public String ISCYBZCZ { get; set; }
    }
}
