/*
 * Builds a page-notify protocol for a security and sends XML message text.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.TradeProtocal
{
	public interface INotifyPageChanged
	{
		void CreateNotifyPageProtocol(string pageName, Security code, string name);

		void SendMessage(string XmlData);
	}
}
