/*
 * Input to one FilterData call: every stored index, the tick window since the previous pass, and
 * the share keys of the current jobs.
 */
using Weldalio.Core.Center.Center;
using Weldalio.Core.Protocols;
using System;
using System.Collections.Generic;

namespace Weldalio.Core.Center.Manage
{
    public class GetIndexsDto
    {
        public IEnumerable<DataIndex> Indexs { get; set; }

        public Int64 StartTimeTicks { get; set; }

        public Int64 EndTimeTicks { get; set; }

        public IEnumerable<String> PushShareKeys { get; set; }
    }
}
