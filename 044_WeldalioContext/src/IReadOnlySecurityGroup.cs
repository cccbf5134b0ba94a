using System.Threading.Tasks;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 证券分组操作接口
    /// </summary>
    public partial interface IReadOnlySecurityGroup
    {
        /// <summary>
        /// 判断输入的证券是否存在于证券分组中，耗时操作（异步标准）
        /// </summary>
        Task<bool> ContainsAsync(Security security);

        /// <summary>
        /// 判断输入的证券是否存在于证券分组中，免费对外承诺不阻塞10S，但是如果需要使用该接口，请务必预先发送请求到TeP，将coldata从返回的数据中剥离出来，其中包含了数据
        /// </summary>
        bool Contains(Security security);
    }
}
