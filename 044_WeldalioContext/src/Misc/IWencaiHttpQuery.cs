/*
 * Sends a query string and returns either the matching securities or the raw JSON reply; in both
 * calls maxLen defaults to 3000 and isOffice to true. GetNewStocks takes a day count.
 */
using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    public interface IWencaiHttpQuery : IWeldalioInterface
    {
        /// <summary>
        /// 请求问财
        /// </summary>
        Task<List<Security>> GetQuerySecuritiesAsync(string queryStr, int maxLen = 3000, bool isOffice = true);

        /// <summary>
        /// 获取新股列表
        /// </summary>
        Task<IEnumerable<Security>> GetNewStocks(int days);
        
    
         /// <summary>
        /// 请求问财返回json格式字符串
        /// </summary>
        Task<string> GetQueryReplyAsync(string queryStr, int maxLen = 3000, bool isOffice = true);
    }
}
