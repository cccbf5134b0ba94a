/*
 * Maps numeric period ids to their display labels; the ids are the same ones
 * Period_list_comparer.GetRealId translates for sorting.
 */
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public static class PeriodProfile
    {
        public static readonly Dictionary<int, string> _perido_string_config = new Dictionary<int, string>()
        {
            { 5, "日线" },
            { 19, "60分" },
            { 18, "30分" },
            { 17, "15分" },
            { 16, "5分" },
            { 15, "1分" },
            { 11, "周线" },
            { 12, "月线" },
            { 13, "季线" },
            { 14, "年线" },
        };
    }
}
