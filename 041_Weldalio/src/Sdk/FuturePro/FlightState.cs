namespace Weldalio.Sdk.FuturePro
{

	/// <summary>
	/// Numbered in declaration order: NotStart 0, NotLogin 1, Logined 2.
	/// </summary>
	public enum FlightState
	{
		NotStart,
		NotLogin,
		Logined
	}
}
