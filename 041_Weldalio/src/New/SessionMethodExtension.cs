/*
 * Maps the protocol's text names to SessionMethod and DataFormat values; QuoteRequestV3 writes the
 * method name, and DecodedPackV3 turns the "rettype" text back into a DataFormat.
 */
using Weldalio.Core.Protocols;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.New
{
    internal static class SessionMethodExtension
    {
        internal static readonly Dictionary<string, SessionMethod> Methods = new Dictionary<string, SessionMethod>() {
            { "init", SessionMethod.Initialize },
            { "qukline", SessionMethod.Candle },
            { "qucalc", SessionMethod.Caculation },
            {"qufundcalc",SessionMethod.BigDeal}
        };

        /// <summary>
        /// Reverse lookup: a value with no entry gives the default pair, whose Key is null.
        /// </summary>
        internal static string ToProtocolString(this SessionMethod method) {
            return Methods.FirstOrDefault(x => x.Value == method).Key;
        }
    }

    internal static class DataFormatExtension
    {
        //处理请求返回数据struct
        internal static readonly Dictionary<string, DataFormat> Formats = new Dictionary<string,DataFormat>() {
            { "hqfile", DataFormat.HqFile },
            { "hdfile", DataFormat.HdFile },
            { "json", DataFormat.Json },
            { "xml", DataFormat.Xml },
            { "csv", DataFormat.Csv },
            { "ini", DataFormat.Ini }
        };

        /// <summary>
        /// Same reverse lookup as above; an unmapped format gives null.
        /// </summary>
        internal static string ToProtocolString(this DataFormat method) {
            return Formats.FirstOrDefault(x => x.Value == method).Key;
        }
    }
}
