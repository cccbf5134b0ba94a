using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Parser
{
    /// <summary>
    /// Creates a candle reply and fills it from one response.
    /// </summary>
    public interface ICandleParser
    {
        ICandleReplyData CreateReplyInstance(Security security, int count);

        void Parse(IResponse response, ICandleQuoteParameters parameters, ref ICandleReplyData data);
    }
}
