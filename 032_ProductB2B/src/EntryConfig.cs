using System.Collections.Generic;

namespace Product.B2B
{
    /// <summary>
    /// Tab layout for one page: the chosen items and those still offered.
    /// </summary>
    internal class EntryConfig
    {
        public string PageName { get; set; }

        public List<EntryItem> SelectedItems { get; set; }

        public List<EntryItem> AvailableItems { get; set; }
    }

    internal class EntryItem
    {
        public string Name { get; set; }

        public string TabKey { get; set; }
    }
}
