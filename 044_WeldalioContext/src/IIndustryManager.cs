using System.Collections.Generic;
using System.Threading.Tasks;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 证券行业管理类
    /// </summary>
    public interface IIndustryManager : ISystemBlock, IWeldalioInterface
    {
        /// <summary>
        /// 获取所有最顶层的行业
        /// </summary>
        Task<IReadOnlyCollection<IIndustry>> GetAllRootIndustries();

        /// <summary>
        /// 获取排序后的行业(直接取数据，请控制前五档)
        /// </summary>
        Task<IReadOnlyList<IIndustry>> GetRootIndustriesSortedByField(ISecuritySortArg sortArgs);

        /// <summary>
        /// 获取子行业节点
        /// </summary>
        /// <param name="industry">父行业节点</param>
        Task<IReadOnlyCollection<IIndustry>> GetSubIndustries(IIndustry industry);

        /// <summary>
        /// 获取某行业下的指定范围的股票，并按照字段排序
        /// </summary>
        Task<IReadOnlyList<Security>> GetSecuritiesSortByField(IIndustry industry, ISecuritySortArg sortArgs);

        /// <summary>
        /// 获取行业下级节点数量
        /// </summary>
        Task<int> GetIndustryChildCount(IIndustry industry);
    }
}
