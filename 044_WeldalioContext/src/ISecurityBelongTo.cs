using System.Collections.Generic;
using System.Threading.Tasks;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 股票的归属板块查询接口
    /// </summary>
    public interface ISecurityBelongTo : IWeldalioInterface
    {
        /// <summary>
        /// 查找股票所属索引板块
        /// </summary>
        /// <param name="security"></param>
        /// <returns></returns>
        Task<IReadOnlyList<IBlockBlongTo>> GetBlongToIndexAsync(Security security);
    }
}
