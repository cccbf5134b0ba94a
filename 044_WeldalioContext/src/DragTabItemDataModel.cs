/*
 * Serializes as QuoteBarDataItem with FullName and Name as attributes; XML serialization skips
 * IsPreview.
 */
using System.Xml.Serialization;

namespace Weldalio.Context
{
    [XmlType("QuoteBarDataItem")]
    public class DragTabItemDataModel
    {
        [XmlAttribute("FullName")]
        public string FullName { get; set; } = string.Empty;

        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlIgnore]
        public bool IsPreview { get; set; }

        /// <summary>
        /// Copies IsPreview too, so a clone keeps the preview state that a serialization round trip
        /// would lose.
        /// </summary>
        public DragTabItemDataModel Clone()
        {
            return new DragTabItemDataModel()
            {
                Name = Name,
                FullName = FullName,
                IsPreview = IsPreview
            };
        }
    }
}
