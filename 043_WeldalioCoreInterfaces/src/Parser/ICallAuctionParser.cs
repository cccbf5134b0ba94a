using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Parser
{
    /// <summary>
    /// Creates a call auction reply and fills it from one response.
    /// </summary>
    public interface ICallAuctionParser
    {
        ICallAuctionReplyData CreateReplyData(Security security);

        void Parse(IResponse response, ref ICallAuctionReplyData data);
    }
}
