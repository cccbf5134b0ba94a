/*
 * Plain data holder for one block's identifier, name, type and question text.
 */
using System;

namespace Weldalio.Sdk
{
    public class WatchAssistBlockConfig
    {
        public string BlockId { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Question { get; set; }
    }

}
