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
		OK = yes
	}
}
