namespace Weldalio.DrawLineLib.Interfaces
{
	/// <summary>
	/// Known application style identifiers, compared as lowercase strings.
	/// </summary>
	public static class AppStyleFlg
	{
		public static string Weldalio = "weldalio";

		public static string ZenleTor = "zenletor";

	}
}
