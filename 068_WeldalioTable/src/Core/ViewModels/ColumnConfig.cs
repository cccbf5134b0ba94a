using Weldalio.Table.Core.Table.Sorting;
using System;

namespace Weldalio.Table.Core.ViewModels
{
    /// <summary>
    /// Event arguments for SortChanged event
    /// </summary>
    public class SortChangedEventArgs : EventArgs
    {
        public string ColumnId { get; }
        /// <summary>
        /// Direction before the change; may equal NewDirection, since the constructor does not
        /// compare them.
        /// </summary>
        public SortDirection OldDirection { get; }
        public SortDirection NewDirection { get; }

        /// <summary>
        /// Builds the arguments for a change of sort direction on one column; both the old and new
        /// direction are kept so a handler can see the transition, not just the result.
        /// </summary>
        public SortChangedEventArgs(string columnId, SortDirection oldDirection, SortDirection newDirection)
        {
            // The id is stored as given, with no null or empty check.
            ColumnId = columnId;
            OldDirection = oldDirection;
            NewDirection = newDirection;
        }
    }

    /// <summary>
    /// Configuration for each column in the table
    /// </summary>
    public class ColumnConfig
    {
        /// <summary>
        /// Gets or sets the unique identifier for the column
        /// </summary>
        public string ColumnId { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the column width
        /// </summary>
        public double Width { get; set; } = 100;

        /// <summary>
        /// Gets or sets the display order (index)
        /// </summary>
        public int DisplayIndex { get; set; } = 0;

        /// <summary>
        /// Gets or sets whether the column is visible
        /// </summary>
        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the column is sortable
        /// </summary>
        public bool IsSortable { get; set; } = true;

        /// <summary>
        /// Gets or sets the current sort direction for this column
        /// </summary>
        public SortDirection SortDirection { get; set; }

        /// <summary>
        /// Gets or sets whether the column is resizable
        /// </summary>
        public bool IsResizable { get; set; } = true;

        /// <summary>
        /// Gets or sets the format string for data values (optional).
        /// </summary>
        public string? DataFormat { get; set; }

        /// <summary>
        /// Configures tooltip auto-detection based on column data type
        /// </summary>
        public void ConfigureTooltipAutoDetect()
        {
        }
    }
}
