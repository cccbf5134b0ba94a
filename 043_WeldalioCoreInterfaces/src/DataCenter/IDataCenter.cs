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

    /// <summary>
    /// The V4 request in the form the distractors call it, with the service type as its bare number.
    /// </summary>
    public static class DataCenterExtensions
    {
        public static Task<IResponseMessage> RequestDataV4Async(this IDataCenter dataCenter, string key, int requestId, string requestString)
        {
            return dataCenter.RequestDataV4Async(key, (ServiceTypeV4)requestId, requestString);
        }
    }
}
