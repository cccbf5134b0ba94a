/*
 * Pairs string-table names with ConnectionState values and turns a state back into its name by
 * scanning the pairs.
 */
using App.Text;
using System.Collections.Generic;
using System.Linq;

namespace DataProtocolHandlers
{
    internal static class ProtocolNameExtensions
    {
        internal static string ToName(this ConnectionState state)
        {
            // A state with no entry gives the default pair, whose Key is null. The dictionary
            // initializer throws if two names coincide.
            return nameByValue.FirstOrDefault(pair => pair.Value == state).Key;
        }

        internal static readonly Dictionary<string, ConnectionState> nameByValue = new Dictionary<string, ConnectionState>
        {
            { StringTable.GetString570(), ConnectionState.Disconnected },
            { StringTable.GetString571(), ConnectionState.Connecting },
            { StringTable.GetString572(), ConnectionState.Connected },
            { StringTable.GetString573(), ConnectionState.Reconnecting },
            { StringTable.GetString574(), ConnectionState.Closed },
        };
    }
}
