using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The requester of a block's securities that its callers hand a ReqRequestEventHandler
    /// (RequestNewMarketIni): it asks the quotes server for the block's content and answers with
    /// MarketSecurities, the securities the reply holds (none when it is bad).
    /// </summary>
    public class RequestSecuritiy
    {
        public RequestSecuritiy(Block block)
        {
            this.block = block;
        }

        public Block block { get; }

        public async void RequestNewMarketIni(ReqRequestEventHandler done)
        {
            var response = await DataCenter.Current.RequestBlockContentV2((uint)block.id);
            var securities = response == null || response.IsBad ? new List<Security>() : response.AsSecurityDic().Keys.ToList();
            done?.Invoke(this, new MarketSecurities { securities = securities });
        }
    }

    /// <summary>The reply of a RequestSecuritiy: the block's securities.</summary>
    public class MarketSecurities : ReplyData
    {
        public List<Security> securities { get; set; } = new List<Security>();
    }
}
