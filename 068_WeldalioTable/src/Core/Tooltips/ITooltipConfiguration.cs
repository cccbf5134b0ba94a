using System.Windows;
using System.Windows.Media;

namespace Weldalio.Table.Core.Tooltips
{
    /// <summary>
    /// When and how a table's cells show tooltips.
    /// </summary>
    public interface ITooltipConfiguration
    {
        TooltipMode TooltipMode { get; set; }

        /// <summary>
        /// Whether only cells whose text is cut show one.
        /// </summary>
        bool TooltipOnlyForTruncated { get; set; }

        Thickness CellPadding { get; set; }

        FontFamily? FontFamily { get; set; }

        double? FontSize { get; set; }

        FontWeight? FontWeight { get; set; }

        ITooltipContentProvider? ContentProvider { get; set; }

        TooltipStyle? CustomStyle { get; set; }
    }

    /// <summary>
    /// Supplies the tooltips of a table in the Custom tooltip mode.
    /// </summary>
    public interface ITooltipContentProvider
    {
    }
}
