/*
 * Holds one strategy result: its matched securities, the time of its latest update and its chunk
 * strings.
 */
using Weldalio.Sdk;
using Weldalio.Core;
using System;
using System.Collections.Generic;

namespace Module.TorteLio
{
    public class StrategryResult
    {
        public List<Security> securities { get; set; }
        public DateTime lasted_update_time { get; set; }

        public List<string> chunks_info { get; set; }
    }
}
