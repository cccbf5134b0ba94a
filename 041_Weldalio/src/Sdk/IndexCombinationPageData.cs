/*
 * Holds what the manager stores for one page: its name, the selected combination's ID, the saved
 * combinations, and the page's own main and deputy indicator keys. The parameterless constructor
 * leaves Combinations null, and each helper then does nothing or returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weldalio.Sdk
{
    public class IndexCombinationPageData
    {
        public string PageName { get; set; } = string.Empty;

        public Guid SelectedItemId { get; set; }

        public List<IndicatorCombinationDataItem> Combinations { get; set; }

        public List<string> MainIndicatorList { get; set; } = new List<string>();

        public List<string> DeputyIndicatorList { get; set; } = new List<string>();

        public IndexCombinationPageData() { }

        public IndexCombinationPageData(string pagename)
        {
            PageName = pagename;
            Combinations = new List<IndicatorCombinationDataItem>();
        }

        /// <summary>
        /// Items are matched by ID; the first match wins, and null comes back when there is none.
        /// </summary>
        public IndicatorCombinationDataItem GetCombinationData(Guid id)
        {
            return Combinations?.FirstOrDefault(it => it.ID == id);
        }

        public void AddCombinationData(IndicatorCombinationDataItem item)
        {
            Combinations?.Add(item);
        }

        public void InsertCombinationData(int index, IndicatorCombinationDataItem item)
        {
            // The index is clamped before insertion: with three items, 7 becomes 3 (append) and -2
            // becomes 0.
            if (Combinations != null)
            {
                if (index < 0)
                {
                    index = 0;
                }
                else if (index > Combinations.Count)
                {
                    index = Combinations.Count;
                }
                Combinations.Insert(index, item);
            }
        }

        public void RemoveCombinationData(IndicatorCombinationDataItem item)
        {
            // Contains and Remove use default equality, which for this class is reference
            // identity, so only that same object is removed.
            if (Combinations != null && Combinations.Contains(item))
            {
                Combinations.Remove(item);
            }
        }
    }

    public class IndicatorCombinationDataItem
    {
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Each new object gets a fresh ID, which a later assignment replaces.
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();

        public bool IsLocked { get; set; }

        public List<string> MainIndicatorList { get; set; } = new List<string>();

        public List<string> DeputyIndicatorList { get; set; } = new List<string>();
    }
}
