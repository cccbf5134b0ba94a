namespace Weldalio.Sdk.Controls
{
	/// <summary>
	/// yes_or_no is 0 and is therefore the default button layout.
	/// </summary>
	public enum message_box_button_type
	{
		yes_or_no,
		yes,
		TipWidthImage,
		FuturesExit,
		/// <summary>
		/// The name other callers give the single OK button.
		/// </summary>
		OK = yes,
		/// <summary>
		/// A tip closed by its one button (032's Iwencai consent tip).
		/// </summary>
		colse = FuturesExit + 1,
		// The drawing widget's name for the yes/no pair.
		YesNo = yes_or_no,
		// The security grid's names for the one-button box.
		OnlyOk = yes,
		message_box_confirm = yes,
	}
}
