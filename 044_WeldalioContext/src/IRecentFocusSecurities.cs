using System.Collections.Generic;
using System.Threading.Tasks;
using Security = Weldalio.Core.Security;

namespace Weldalio.Context
{
    /// <summary>
    /// 近期关注
    /// </summary>
    public interface IRecentFocusSecurities : IWeldalioInterface
    {
        /// <summary>
        /// 当日关注
        /// </summary>
        Task<IReadOnlyList<Security>> GetTodayFocus();

        /// <summary>
        /// 近期关注
        /// </summary>
        Task<IReadOnlyList<Security>> GetRecentFocus();
    }
}
