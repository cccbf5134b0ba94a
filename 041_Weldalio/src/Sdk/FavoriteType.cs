/*
 * Two XML-serializable containers split items into selected and unselected lists: SortCollection
 * holds quote bar models and yields them selected-first through enumeration or a new list, while
 * FavoriteType holds string keys and compares two instances by list contents without regard to
 * order.
 */
using Weldalio.Sdk.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Weldalio.Sdk
{
    public class SortCollection
    {
        [XmlArray("SelectedItemKey")]
        public List<QuoteBarDataModel> SelectedItemKey { get; set; }

        [XmlArray("UnselectedItemKey")]
        public List<QuoteBarDataModel> UnselectedItemKey { get; set; }

        public SortCollection()
        {
            SelectedItemKey = new List<QuoteBarDataModel>();
            UnselectedItemKey = new List<QuoteBarDataModel>();
        }

        /// <summary>
        /// Having a public GetEnumerator lets foreach walk the collection; it iterates a fresh
        /// combined copy, so changing either list during the loop leaves the running enumeration
        /// unaffected.
        /// </summary>
        public IEnumerator<QuoteBarDataModel> GetEnumerator()
        {
            var newList = SelectedItemKey.ToList();
            newList.AddRange(UnselectedItemKey);

            return newList.GetEnumerator();
        }

        public List<QuoteBarDataModel> ToList()
        {
            var newList = SelectedItemKey.ToList();
            newList.AddRange(UnselectedItemKey);

            return newList;
        }
    }

    public class FavoriteType : System.IEquatable<FavoriteType>
	{
		[XmlArray("SelectedKey")]
		public List<string> SelectedKey { get; set; } = new List<string>();

		[XmlArray("UnSelectedKey")]
		public List<string> UnselectedKey { get; set; } = new List<string>();

        /// <summary>
        /// Counts are checked first, then each list must contain every item of its counterpart both
        /// ways, so SelectedKey ["a","b"] equals ["b","a"].
        /// </summary>
        public bool Equals(FavoriteType other) => 
            SelectedKey.Count == other.SelectedKey.Count &&
            UnselectedKey.Count == other.UnselectedKey.Count &&

            SelectedKey.All(it => other.SelectedKey.Contains(it)) &&
            other.SelectedKey.All(it => SelectedKey.Contains(it)) &&

            UnselectedKey.All(it => other.UnselectedKey.Contains(it)) &&
            other.UnselectedKey.All(it => UnselectedKey.Contains(it));
    }
}
