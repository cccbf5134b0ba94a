/*
 * Describes one status report: its page, the iterator producing its values, its name or numbered
 * name format, and optional key=value sending.
 */
using System;
using System.Collections.Generic;

namespace Weldalio.Common
{
    /// <summary>
    /// 页面状态项
    /// </summary>
    public class Global_Status
    {
        public string page { get; set; }

        public Func<IEnumerator<string>> func { get; set; }

        public string statusName { get; set; }

        public string statusNameFormat { get; set; }

        public bool send_as_keyvalue { get; set; }

        public string key { get; set; }
    }
}
