/*
 * Three string constants used as data API source identifiers.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.DataApi
{
	public static class DataApiSouceId
	{
		public const string HsgtConnect = "b2b-yhb-hsgtconnect";

		public const string GridData = "b2b-yhb-griddata";

		public const string Lgt = "b2b-yhb-lgt";
	}
}
