/*
 * Declares the same two members as INotifyPageChanged, in the TradeProtocol namespace.
 */
using Weldalio.Core;
namespace Weldalio.Sdk.TradeProtocol
{
	public interface INotifyLadingTrading
	{
		void CreateNotifyPageProtocol(string pageName, Security code, string name);

		void SendMessage(string XmlData);
	}
}
