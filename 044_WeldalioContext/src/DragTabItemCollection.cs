/*
 * Serializes as SortCollection with selected and unselected item lists, which the constructor
 * creates empty. Enumeration and ToList cover only the selected list and work on a fresh copy, so
 * adding or removing through the result leaves the collection unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Weldalio.Context
{
    [XmlType("SortCollection")]
    public class DragTabItemCollection
    {
        [XmlArray("SelectedItemKey")]
        public List<DragTabItemDataModel> SelectedItemKey { get; set; }

        [XmlArray("UnselectedItemKey")]
        public List<DragTabItemDataModel> UnselectedItemKey { get; set; }

        public DragTabItemCollection()
        {
            SelectedItemKey = new List<DragTabItemDataModel>();
            UnselectedItemKey = new List<DragTabItemDataModel>();
        }

        public IEnumerator<DragTabItemDataModel> GetEnumerator()
        {
            return SelectedItemKey.ToList().GetEnumerator()!;
        }

        public List<DragTabItemDataModel> ToList()
        {
            return SelectedItemKey.ToList();
        }
    }
}
