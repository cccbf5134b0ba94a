using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Parser
{
    /// <summary>
    /// Creates a tick reply and fills it from one response.
    /// </summary>
    public interface ITickParser
    {
        ITickMarketReplyData CreateReplyData(Security security, int count);

        void Parse(ITickQuoteParameter parameter, IResponse response, ref ITickMarketReplyData data);
    }
}
