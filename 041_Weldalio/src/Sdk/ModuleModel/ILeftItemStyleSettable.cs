using Weldalio.Core;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Style and sort settings for left list items.
    /// </summary>
    public interface ILeftItemStyleSettable
    {
        /// <summary>
        /// The item style used by the left list.
        /// </summary>
        LeftItemStyle leftItemstyle { get; set; }

        /// <summary>
        /// Write-only: the field used for the centre sort.
        /// </summary>
        Field center_show_sort_field { set; }

        /// <summary>
        /// Whether the item is marked for attention.
        /// </summary>
        bool is_attention { get; set; }
    }
}
