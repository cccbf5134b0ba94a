using Weldalio.Core.Interfaces.Dto;
using System.Threading.Tasks;

namespace Weldalio.Core.Interfaces.DataCenter
{
    /// <summary>
    /// Sends a raw request string keyed by Key for a V4 service type.
    /// </summary>
    public interface IDataCenter
    {
        Task<IResponseMessage> RequestDataV4Async(string Key, ServiceTypeV4 requestId, string requestString);
    }
}
