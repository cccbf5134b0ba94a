namespace Weldalio.Sdk.Controls
{
	/// <summary>
	/// default_type is 0, followed by normal (1) and hide (2).
	/// </summary>
	public enum kxyd_state
	{
		default_type,
		normal,
		hide,
		// The chart engine of 108's Weldalio.Widgets names these states.
		kxyd_pre,
		kxyd_end,
		Point,
		None
	}
}
