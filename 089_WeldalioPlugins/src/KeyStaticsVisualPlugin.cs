/*
 * Holds configuration data for a key-statistics visual: two string constants naming item source
 * kinds, an item type whose equality rests only on Id, and a config mapping string keys to
 * selected and available item collections. Because equality ignores every other property, items
 * differing only in name, color or format count as duplicates in hashed collections.
 */
using Weldalio.Sdk.ModuleModel;
using System;
using System.Collections.Generic;

namespace Weldalio.Plugins
{

    internal class KeyStaticsDataType
    {
        public static readonly string QuoteField = "quote_field";
        public static readonly string DataApi = "data_api_field";
    }
    public class KeyStaticsItem
    {
        public string Name { get; set; }
        public string Id { get; set; }
        public string IndexId { get; set; }
        public string Color { get; set; }
        public FieldValueColor FieldColor { get; set; }
        public string Format { get; set; }
        public FieldValueFormat FieldFormat { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// A null argument yields false, while two items whose Ids are both null compare equal.
        /// </summary>
        public bool Equals(KeyStaticsItem other)
        {
            if (other == null)
                return false;
            return Id == other.Id;
        }
        public override bool Equals(Object obj)
        {
            return Equals(obj as KeyStaticsItem);
        }
        public override int GetHashCode()
        {
            // A null Id hashes to 0, matching Equals, which treats null Ids as equal.
            return Id?.GetHashCode() ?? 0;
        }
    }
    public class KeyStaticsConfig
    {
        public Dictionary<string, ICollection<KeyStaticsItem>> SelectedOptions { get; set; }
        public Dictionary<string, ICollection<KeyStaticsItem>> AvailableOptions { get; set; }
    }
}
