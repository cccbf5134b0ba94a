/*
 * Holds a field name together with the QuoteField and SortOrder used for sorting, as plain
 * settable properties with no logic.
 */
using System.Runtime.CompilerServices;
using Weldalio.Core;
using Weldalio.UI;

namespace Weldalio.Widgets
{
    public class FieldConfigModel
    {
        public string FieldName { get; set; }
        public QuoteField SortedField { get; set; }
        public SortOrder Order { get; set; }
    }
}
