using System;
using System.Windows;

namespace Weldalio.Table.Core.Tooltips
{
    /// <summary>
    /// Information about a tooltip including cached state and position.
    /// </summary>
    internal class TooltipInfo
    {
        /// <summary>
        /// Gets or sets whether the text is truncated.
        /// </summary>
        public bool IsTruncated { get; set; }

        /// <summary>
        /// Gets or sets the bounds of the cell.
        /// </summary>
        public Rect CellBounds { get; set; }

        /// <summary>
        /// Gets or sets whether this tooltip info is dirty and needs refresh.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Gets or sets the last time this tooltip was checked.
        /// </summary>
        public DateTime LastCheckTime { get; set; }
    }
}
