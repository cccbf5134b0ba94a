using System.Collections.Generic;
using System.Threading.Tasks;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 提供按照股票查询，以及获得相关股票的接口
    /// </summary>
    public interface IStockQuery : IWeldalioInterface
    {
        /// <summary>
        /// 输入的关键字，输出的是与关键字相关的股票或指数，按相关性的排序降序，日常使用应该返回其个数前10的标的
        /// </summary>
        Task<IReadOnlyList<Security>> QuerySecurities(string keyWord);

        /// <summary>
        /// 获取证券的显示代码
        /// </summary>
        string QueryDisplayCode(Security security);
    }
}
