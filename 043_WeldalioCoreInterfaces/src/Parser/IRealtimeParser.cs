using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Parser
{
    /// <summary>
    /// Fills a realtime reply from one response.
    /// </summary>
    public interface IRealtimeParser
    {
        void Parse(IResponse response, IRealtimeReplyData data);
    }
}
