using System.Threading.Tasks;
using Weldalio.Core.Protocols;

namespace Weldalio.Core
{
    public partial class DataCenter
    {
        /// <summary>Sends a V1 request built as an <see cref="UltiDataSession"/>: its key=value text under the head.</summary>
        public Task<DataResponseV1> RequestDataV1Async(UltiDataSession session, UltiDataHead head) => RequestDataV1Async(session.RequestString, head);
    }
}
