/*
 * Maps rettype strings in the V3 response info to DataFormatV3 values and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Core.Protocols {
    static class DataFormatExtension {
        internal static string ToProtocolString(this DataFormatV3 method) {
            // Scans the table for the first key with this value; an unmapped value gives null, and
            // String gives the empty string.
            return (from x in Formats where x.Value == method select x.Key).FirstOrDefault();
        }
        internal static Dictionary<string, DataFormatV3> Formats { get; } = new Dictionary<string,DataFormatV3>() {
            { "hqfile",DataFormatV3.HqFile },
            { "hdfile",DataFormatV3.HdFile },
            { "json",DataFormatV3.Json },
            {"xml",DataFormatV3.Xml },
            {"csv",DataFormatV3.Csv },
            {"ini",DataFormatV3.Ini },
            {"",DataFormatV3.String }
        };
    }
}
