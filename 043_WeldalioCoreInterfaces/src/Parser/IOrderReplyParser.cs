using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Parser
{
    /// <summary>
    /// Creates an order reply and fills it from one response.
    /// </summary>
    public interface IOrderReplyParser
    {
        IOrderReplyData CreateReplyData();

        void Parse(IOrderQuoteParameter parameter, IResponse response, ref IOrderReplyData data);
    }
}
