/*
 * Callback taking a mini app type, a Security and the security's name.
 */
namespace Weldalio.Sdk.Controls
{
	public delegate void MiniAppDelegate(MiniAppType type, Weldalio.Core.Security se, string security_name);
}
