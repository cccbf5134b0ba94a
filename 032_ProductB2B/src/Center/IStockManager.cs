/*
 * Contract for a user's stock list: initialize, asynchronously query a SelfStockStamp, and upload
 * a full Security list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;
using Product.B2B.Defines;

namespace Product.B2B.Center
{
    public interface IStockManager
    {
        void Initialize(string p, UserInfo userInfo);

        Task<SelfStockStamp> Query();

        Task<bool> Upload(IEnumerable<Security> new_full_selfstocks);
    }
}
