namespace Weldalio.Table.Core.Common
{
	/// <summary>
	/// Helpers for the supported selection modes of the table
	/// </summary>
	public static class SelectionModeExtensions
	{
		/// <summary>
		/// Determines if cell selection is supported in the current selection mode
		/// </summary>
		public static bool SupportsCellSelection(this SelectionMode mode)
		{
			// HasFlag is true only when every bit of the flag is set, so a combined mode such as
			// Cell plus Multiple answers true for each part.
			return mode.HasFlag(SelectionMode.Cell);
		}

		/// <summary>
		/// Determines if row selection is supported in the current selection mode
		/// </summary>
		public static bool SupportsRowSelection(this SelectionMode mode)
		{
			return mode.HasFlag(SelectionMode.Row);
		}

		/// <summary>
		/// Determines if column selection is supported in the current selection mode
		/// </summary>
		public static bool SupportsColumnSelection(this SelectionMode mode)
		{
			return mode.HasFlag(SelectionMode.Column);
		}

		/// <summary>
		/// Determines if multiple selection is supported in the current selection mode
		/// </summary>
		public static bool SupportsMultipleSelection(this SelectionMode mode)
		{
			// Multiple is a separate bit, so this says nothing about whether cells, rows or
			// columns are the selectable unit.
			return mode.HasFlag(SelectionMode.Multiple);
		}

		/// <summary>
		/// Determines if range selection is supported in the current selection mode
		/// </summary>
		public static bool SupportsRangeSelection(this SelectionMode mode)
		{
			return mode.HasFlag(SelectionMode.Range);
		}

		/// <summary>
		/// Determines if selection is completely disabled
		/// </summary>
		public static bool IsSelectionDisabled(this SelectionMode mode)
		{
			// Equality rather than HasFlag, since HasFlag with a zero-valued None would be true
			// for every mode if None is zero.
			return mode == SelectionMode.None;
		}
	}

	/// <summary>
	/// Each check matches one exact reason, so at most one of the three is true for a given value.
	/// </summary>
	public static class SelectionTriggerReasonExtensions
	{
		/// <summary>
		/// Determines if the selection was triggered by user interaction
		/// </summary>
		public static bool IsUserInteraction(this SelectionTriggerReason reason) => 
			reason == SelectionTriggerReason.User;

		/// <summary>
		/// Determines if the selection was triggered programmatically
		/// </summary>
		public static bool IsProgrammatic(this SelectionTriggerReason reason) => 
			reason == SelectionTriggerReason.Program;

		/// <summary>
		/// Determines if the selection was triggered by a system event
		/// </summary>
		public static bool IsSystemEvent(this SelectionTriggerReason reason) => 
			reason == SelectionTriggerReason.System;
	}
}
