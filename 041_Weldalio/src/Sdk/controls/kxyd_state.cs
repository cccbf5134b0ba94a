namespace Weldalio.Sdk.Controls
{
	/// <summary>
	/// default_type is 0, followed by normal (1) and hide (2).
	/// </summary>
	public enum kxyd_state
	{
		default_type,
		normal,
		hide
	}
}
