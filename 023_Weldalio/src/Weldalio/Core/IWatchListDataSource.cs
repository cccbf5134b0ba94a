/*
 * Watch-list store reached by user id and cookie. It queries the self-stock stamp against a
 * version, uploads a full list of securities under a version, and queries or uploads self-stock
 * attributes. It also exposes a concurrent dictionary of attributes per security.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Core
{
    public interface IWatchListDataSource
    {
        /// <summary>
        /// The version defaults to 0 and the no-cookie callback to null; here the version is a
        /// long, while UploadWatchListsAsync takes it as a string.
        /// </summary>
        Task<SelfStockStamp> QuerySelfStockStampAsync(string userId, string cookie, long currentVersion = 0, SelfStockNoCookieDelegate nocookieDelegate = null);

        Task<bool> UploadWatchListsAsync(string userId, string cookie, string currentVersion, IEnumerable<Security> newFullSelfstocks);

        Task QuerySelfStockAttributeAsync(string userId, string cookie);

        ConcurrentDictionary<Security, SelfStockAttribute> DicSelfStockAttributes { get; set; }

        Task<bool> UploadSelfStockAttributeAsync(string userId, string cookie);
    }
}
