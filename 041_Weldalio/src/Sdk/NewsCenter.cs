using System.Threading.Tasks;
using Weldalio.Core;
using Weldalio.Core.Protocols;

namespace Weldalio.Sdk
{
    /// <summary>
    /// The news and information requests of the charts and news widgets, on the data centre's
    /// information service (written from its callers: the candle pack's K-line notices, the research
    /// report selector and the futures news widget ask one kind of information of a security).
    /// </summary>
    public class NewsCenter
    {
        public static NewsCenter Instanse { get; } = new NewsCenter();

        /// <summary>The information list of one kind for a security; an empty reply when the request fails.</summary>
        public async Task<InfoReplyData> RequestSecurityInfoNews(InfoType info_field, Security security)
        {
            DataResponseV2 response = await NewProtocol.DataCenter.RequestSecurityInfoListV2(security, info_field);
            return new InfoReplyData(response);
        }
    }
}
