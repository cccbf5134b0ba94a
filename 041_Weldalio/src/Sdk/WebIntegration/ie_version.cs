/*
 * Browser version kinds numbered 0 to 2, each with Description display text.
 */
using System.ComponentModel;
namespace Weldalio.Sdk.WebIntegration
{

	public enum ie_version
	{
		[Description("未知版本")]
		unknow,
		[Description("IE6.0")]
		ie6,
		[Description("其他版本")]
		other
	}
}
