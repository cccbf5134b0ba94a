using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Context;
using Weldalio.Core;

namespace Weldalio.Table
{
    /// <summary>
    /// One way of finding a page of a table's securities in sort order (by block, market, a local
    /// list, ...): the securities from sortArgs.Begin, sortArgs.Count of them, and the total the
    /// table scrolls over.
    /// </summary>
    public interface ISecuritySortStrategy
    {
        Task<ListSecuritiesAndTotalCount> GetSecuritiesAsync(Block block, ISecuritySortArg sortArgs, Security security,
            TableBusinessBase bussiness, HashSet<Field> requestFields, IRequestService requestService);
    }

    /// <summary>
    /// The page of a sorted list that the sort strategies return (net48 has no static interface
    /// members to hold it).
    /// </summary>
    public static class SecuritySortRange
    {
        /// <summary>
        /// The securities from begin, at most count of them; a begin past the end gives none.
        /// </summary>
        public static List<Security> ListSecuritiesGetRange(List<Security> list, int begin, int count)
        {
            if (list == null || begin < 0 || begin >= list.Count || count <= 0)
            {
                return new List<Security>();
            }
            return list.GetRange(begin, System.Math.Min(count, list.Count - begin));
        }
    }

    /// <summary>
    /// The quote requests of one table: the request id that drops superseded answers, the pool of
    /// values the cells are made from, and the push subscription of the shown securities.
    /// </summary>
    public interface IRequestService
    {
        IRequestInterface RequestInterface { get; }

        int CurRequestId { get; set; }

        List<Security> Securities { get; set; }

        List<Field> ListUnSupprotPushField { get; set; }

        Dictionary<Security, Dictionary<Field, object>> GetDataPool();

        void SetEventHandler(System.Action<WeldalioTableEventArgs> eventChanged);

        void AddDataToDataPool(RealtimeReplyData replyData);

        Task RequestDataAsync(List<Security> securities, HashSet<Field> requestFields, Block block, int requestId);

        Task GetWebDataNoSort(IEnumerable<Security> securities, HashSet<Field> listFields, Field sortField);

        Task<List<Security>> GetWebDataBySort(IEnumerable<Security> securities, HashSet<Field> listFields, Weldalio.Core.SortArgs sortArgs, int visibleRowCount, int visibleBegin);

        void DoSubSubscribe(HashSet<Field> requestFields);

        void PushStop();
    }
}
