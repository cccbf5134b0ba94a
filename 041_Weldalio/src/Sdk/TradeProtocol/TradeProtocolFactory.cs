/*
 * Serves the trade protocol's notification services behind ITradeProtocolFactory.
 */
using Weldalio.Context.Misc;
using Weldalio.Core.Protocols;
using Weldalio.UI;
using Weldalio.Util;
using Weldalio.Context;
using System.Text.Json;
using Weldalio.Sdk.TradeProtocol.Protocols;
using Weldalio.Sdk.TradeProtocal.Notify;
using Weldalio.Sdk.TradeProtocol.Notify;

namespace Weldalio.Sdk.TradeProtocol
{
    public class TradeProtocolFactory : Singleton<TradeProtocolFactory>, ITradeProtocolFactory
    {
        #region 实现接口
        /// <summary>
        /// Each property calls the service's GetInstance on every access instead of keeping a
        /// reference in this class.
        /// </summary>
        public INotifyPageChanged PageChange => PageChangeNotifyService.GetInstance();

        public Weldalio.Context.Misc.INotifyLadingTrading LadingTrading => LadingTradingNotifyService.GetInstance();
        public ISendTrendDataRequestInterface ShowTrendDate => ShowTrendDateNotify.GetInstance();
        #endregion
    }
}
