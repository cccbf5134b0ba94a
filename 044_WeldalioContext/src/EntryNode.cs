/*
 * A tree node with an id, a key and child entries; SubEntries starts null and IsVisible starts
 * true.
 */
using System.Collections.Generic;

namespace Weldalio.Context
{
    public class EntryNode
    {
        public string UniqueId { get; set; }
        public string Key { get; set; }
        public List<EntryNode> SubEntries { get; set; }

        public bool IsVisible { get; set; } = true;
    }
}
