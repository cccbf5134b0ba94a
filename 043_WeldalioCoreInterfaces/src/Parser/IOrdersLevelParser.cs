using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Interface.Reponse;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Parser
{
    /// <summary>
    /// Creates an orders-by-level reply and fills it from one response.
    /// </summary>
    public interface IOrdersLevelParser
    {
        IOrdersLevelReplyData CreateReplyData();

        void Parse(IResponse response, IOrdersLevelReplyData data);
    }
}
