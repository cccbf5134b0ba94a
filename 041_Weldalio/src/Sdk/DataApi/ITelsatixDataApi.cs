using System.Threading.Tasks;
using Weldalio.Core.Interfaces.DataAccess.Business;

namespace Weldalio.Sdk.DataApi
{
    /// <summary>
    /// P函数数据API接口
    /// </summary>
    public interface ITelsatixDataApi
    {
        /// <summary>
        /// 请求P函数数据
        /// </summary>
        /// <param name="requestUrl">请求URL</param>
        /// <param name="requestBody">请求体JSON</param>
        /// <param name="sourceId">来源ID</param>
        /// <returns>响应JSON字符串</returns>
        Task<string> RequestTelsatixDataAsync(string requestUrl, string requestBody, string sourceId);

        /// <summary>
        /// 请求股票专题数据（08-206）
        /// </summary>
        /// <param name="request">专题请求模型</param>
        /// <param name="sourceId">来源ID</param>
        /// <returns>响应专题数据</returns>
        Task<ResponseSpecificData> RequestTelsatixSpecificDataAsync(RequestSpecificDataModel request, string sourceId);

        /// <summary>
        /// 请求历史t线数据服务器接口 08-203
        /// </summary>
        Task<ResponseIntervalData> RequestTelsatixIntervalDataAsync(RequestIntervalDataModel request, string sourceId);

        /// <summary>
        /// 请求服务器接口，返回字符串
        /// </summary>
        Task<string> RequestTelsatixIntervalDataStringAsync(RequestIntervalDataModel request, string sourceId);
    }
}
