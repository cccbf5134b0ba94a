using System;
using System.Collections.Generic;
using System.Linq;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The requester of a block's securities that its callers hand a ReqRequestEventHandler
    /// (RequestNewMarketIni): it asks the quotes server for the block's content and answers with
    /// MarketSecurities, the securities the reply holds (none when it is bad or the request fails).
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
            var securities = new List<Security>();
            try
            {
                var response = await DataCenter.Current.RequestBlockContentV2((uint)block.id);
                if (response != null && !response.IsBad)
                {
                    securities = response.AsSecurityDic().Keys.ToList();
                }
            }
            catch (Exception e)
            {
                Logger.Error("RequestNewMarketIni: " + e.Message);
            }
            done?.Invoke(this, new MarketSecurities { securities = securities });
        }
    }

    /// <summary>The reply of a RequestSecuritiy: the block's securities.</summary>
    public class MarketSecurities : ReplyData
    {
        public List<Security> securities { get; set; } = new List<Security>();
    }
}
