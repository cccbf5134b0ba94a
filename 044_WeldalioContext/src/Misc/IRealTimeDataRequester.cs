/*
 * Fetches real-time field values for a list of securities in one async call, returning Security
 * keys mapped to Field-to-value dictionaries.
 */
using System.Threading.Tasks;
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 实时数据请求
    /// </summary>
    public interface IRealTimeDataRequester : IWeldalioInterface
    {
        Task<Dictionary<Security, Dictionary<Field, object>>> RequestRealTimeDataAsync(List<Security> securityList, List<Field> fields);
    }
}
