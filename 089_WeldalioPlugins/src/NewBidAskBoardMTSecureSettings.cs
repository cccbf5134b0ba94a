/*
 * Secure-settings type for the plugin; it declares no members.
 */
namespace Weldalio.Plugins
{
	public class NewBidAskBoardMTSecureSettings
	{
		public NewBidAskBoardMTSecureSettings()
		{
		}
	}
}
