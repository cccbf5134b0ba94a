using Weldalio.Core;
using Weldalio.Sdk.TradeProtocal.Notify;
using Weldalio.Sdk.TradeProtocol.Protocols;
using Weldalio.Util;

namespace Weldalio.Sdk.TradeProtocol.Notify
{
    /// <summary>
    /// The page notification the trade client gets when an account logs in (the page shown at that
    /// moment): the same message as a page change.
    /// </summary>
    internal class LadingTradingNotifyService : Singleton<LadingTradingNotifyService>, Weldalio.Context.Misc.INotifyLadingTrading, INotifyLadingTrading
    {
        public void CreateNotifyPageProtocol(string pageName, Security code, string name)
        {
            SendMessage(ProtocolData.Instance.CreateNotifyPageProtocol(pageName, code, name).InnerXml);
        }

        public void SendMessage(string XmlData)
        {
            PageChangeNotifyService.SendToTradeClient(XmlData);
        }
    }
}
