/*
 * Requests security names for a whole market asynchronously, and maps a security to its main
 * market.
 */
using Weldalio.Core;
using System.Threading.Tasks;

namespace Weldalio.Context.Misc
{
    public interface IStockNameRequestManager : IWeldalioInterface
    {
        /// <summary>
        /// 请求证券名称
        /// </summary>
        Task RequestStockName(Market market);

        /// <summary>
        /// 获取证券的所属市场
        /// </summary>
        Market GetMainMarket(Security code);
    }
}
