/*
 * Holds ten protocol string values, each loaded from the string table when the class is first
 * used: four versions plus market, request, protocol type, context, trace and HTTP entries.
 */
using System.Xml.Serialization;
using Weldalio.Core.DataModel;
using Weldalio.Core.Common;
using App.Text;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public static class ProtocolDefine
    {
        /// <summary>
        /// The literal text lives in StringTable, so changing a value means changing that table
        /// rather than this class.
        /// </summary>
        public static string Version4 = StringTable.Text146();
        public static string Version3 = StringTable.Text147();
        public static string Version2 = StringTable.Text148();
        public static string Version1 = StringTable.Text149();
        public static string Market = StringTable.Text150();
        public static string RequestID = StringTable.Text151();
        public static string ProtocalType = StringTable.Text152();
        public static string ContextId = StringTable.Text153();
        public static string TraceId = StringTable.Text154();
        public static string Http = StringTable.Text155();
    }
}
