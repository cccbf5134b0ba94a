/*
 * Constants holding the lowercase style flag strings for two apps.
 */
namespace Weldalio.DrawLineLib.Interfaces
{
	public static class AppStyleFlg
	{
		public const string Weldalio = "weldalio";

		public const string ZenleTor = "zenletor";

	}
}
