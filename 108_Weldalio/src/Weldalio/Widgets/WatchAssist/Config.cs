/*
 * Holds four settable strings: block id, name, type and question.
 */
using System;

namespace Weldalio.Widgets.WatchAssist
{
    public class Config
    {
        public string BlockId { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Question { get; set; }
    }
}
