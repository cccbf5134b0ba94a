namespace Weldalio.Sdk.FuturePro
{

	/// <summary>
	/// Numbered in declaration order: NotStart 0, NotLogin 1, Logined 2;
	/// LoggedIn is Logined under the name 063's chart menu items read.
	/// </summary>
	public enum FlightState
	{
		NotStart,
		NotLogin,
		Logined,
		LoggedIn = Logined
	}
}
