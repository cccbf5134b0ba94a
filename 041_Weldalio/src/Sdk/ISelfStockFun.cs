/*
 * Declares the operations on the self-stock list: an async sync and query, adding, removing and
 * testing securities, and moving them relative to an anchor or to either end. Two read-only lists,
 * CurrentSecuities and SelfSecuities, are exposed separately, along with a size limit and a
 * changed flag. Listeners learn of changes through SelfStockChanged, and of mark edits through
 * MarkChanged.
 */
using Weldalio.Context;
using Weldalio.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Sdk {
    /// <summary>
    /// 操作当前自选股的接口
    /// </summary>
    public interface ISelfStockFun
    {
        /// <summary>
        /// options is optional, and callers that omit it pass SelfStockOptions.none.
        /// </summary>
        Task SyncNow(SelfStockOptions options = SelfStockOptions.none);
        Task<List<Security>> Query();
        List<Security> CurrentSecuities { get; }
        List<Security> SelfSecuities { get; }
        /// <summary>
        /// addToBegin defaults to true, so a call without it asks for the front of the list.
        /// </summary>
        void Add(Security security, bool addToBegin = true);
        void AddRange(IEnumerable<Security> securities, bool addToBegin = true);
        void Remove(Security security);
        void RemoveRange(IEnumerable<Security> list);
        bool Contains(Security security);
        /// <summary>
        /// new_position_security is the anchor, and the whole to_be_moved_securities sequence is
        /// moved in one call.
        /// </summary>
        void MoveSecuritiesBefore(Security new_position_security, IEnumerable<Security> to_be_moved_securities);
        void MoveSecuritiesAfter(Security new_position_security, IEnumerable<Security> to_be_moved_securities);
        void MoveSecuritiesToEnd(IEnumerable<Security> to_be_moved_securities);
        void MoveSecuritiesToBegin(IEnumerable<Security> to_be_moved_securities);
        int GetMaxCount { get; }
        /// <summary>
        /// data_version is an int, while the block interface's DownloadRequest takes a long
        /// version.
        /// </summary>
        Task NotifyUpdate(int data_version);
        bool IsSelfStockChanged { get; }
        event SelfStockChangedEventHandler SelfStockChanged;
        /// <summary>Raised after a security's number or colour mark was changed and saved (the grids redraw their marks).</summary>
        event System.Action MarkChanged;
        /// <summary>
        /// NotifyMarkChanged gives callers a method to call, alongside the MarkChanged event that
        /// listeners subscribe to.
        /// </summary>
        void NotifyMarkChanged();
        void SubscribeEvents(Weldalio.PPC.InterfaceRequest.IPPCAggragetorEvent aggragetorEvent);
    }
}
