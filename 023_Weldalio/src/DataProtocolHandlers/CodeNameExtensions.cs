/*
 * Maps request names from the string table to RequestKind values, with the empty name standing for
 * Heartbeat, and maps a kind back to its name by a linear scan.
 */
using App.Text;
using System.Collections.Generic;
using System.Linq;

namespace DataProtocolHandlers
{
    internal static class CodeNameExtensions
    {
        internal static string ToName(this RequestKind kind)
        {
            // A kind with no entry matches nothing, so FirstOrDefault yields a default pair and
            // the result is null.
            return CodeMap.FirstOrDefault(pair => pair.Value == kind).Key;
        }

        internal static Dictionary<string, RequestKind> CodeMap { get; } = new Dictionary<string, RequestKind>
        {
            { StringTable.GetString575(), RequestKind.Any },
            { StringTable.GetString576(), RequestKind.Quote },
            { StringTable.GetString577(), RequestKind.Trade },
            { StringTable.GetString578(), RequestKind.Order },
            { StringTable.GetString579(), RequestKind.Depth },
            { StringTable.GetString580(), RequestKind.Snapshot },
            { string.Empty, RequestKind.Heartbeat },
        };
    }
}
