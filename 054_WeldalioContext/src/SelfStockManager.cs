/*
 * Exposes the my_favourite self-stock list, delegating list edits and queries to
 * NewProtocol.SelfStock and version history to UserCenter. The constructor builds two read-only
 * groups from method delegates, one over the whole list and one filtered to New Three Board
 * markets. It also subscribes to SelfStockChanged, so that each store change raises three events
 * in a fixed order. Reads come from two sources: GetSecurities queries
 * Weldalio.Sdk.SelfStockManager.instance synchronously, while GetAllSecurities returns
 * NewProtocol.SelfStock's Query task.
 */
using Weldalio.Core;
using Weldalio.Core.Interfaces;
using Weldalio.Sdk;
using Weldalio.Util;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weldalio.DataModel.Business;

namespace Weldalio.Context
{
    internal class SelfStockManager : Singleton<SelfStockManager>, ISelfStockManager
    {
        internal SelfStockManager()
        {
            // Each group is given a method delegate rather than a list, so it is backed by a fresh
            // query instead of a snapshot taken here.
            SecurityGroup = new UserDefinedSecurityGroup(GetSecurities);
            NewTreeBoardSelfStockGroup = new UserDefinedSecurityGroup(GetNewThreeBoardSecurities);
            // Subscribed once, in the singleton's constructor, so every store change reaches
            // SelfStock_SelfStockChanged.
            NewProtocol.SelfStock.SelfStockChanged += SelfStock_SelfStockChanged;
        }

        #region IUserDefinedBlock

        public Block Block => Blocks.my_favourite;

        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
        public IReadOnlySecurityGroup NewTreeBoardSelfStockGroup { get; private set; }

        #endregion

        #region ISelfStockManager

        public int MaxCountOfSecurityInBlock => NewProtocol.SelfStock.GetMaxCount;

        /// <summary>
        /// True for the four New Three Board markets: A, T, B and the index market.
        /// </summary>
        private static bool MarketIsNewThreeBoard(Market market)
        {
            return market.IsOneOf(
                Markets.NewThreeBoardA,
                Markets.NewThreeBoardT,
                Markets.NewThreeBoardB,
                Markets.NewThreeBoardIndex);
        }

        private List<Security> GetNewThreeBoardSecurities()
        {
            // Queries the full list again on each call, then filters it while keeping its order.
            return GetSecurities().Where(item => MarketIsNewThreeBoard(item.Market)).ToList();
        }

        public void AddSecurities(IEnumerable<Security> securities, bool addToBegin)
        {
            NewProtocol.SelfStock.AddRange(securities, addToBegin);
        }

        public void AddSecurity(Security security, bool addToBegin)
        {
            NewProtocol.SelfStock.Add(security, addToBegin);
        }

        public bool Contains(Security security)
        {
            return NewProtocol.SelfStock.Contains(security);
        }

        public Task<List<Security>> GetAllSecurities()
        {
            // When NewProtocol.SelfStock is null, this returns a completed task whose result is
            // null instead of throwing, so callers must handle a null list.
            return NewProtocol.SelfStock?.Query() ?? Task.FromResult<List<Security>>(null);
        }

        public async Task<IEnumerable<SelfStockVersion>> GetAllVersions()
        {
            // The cookies are null when CookieManager is null. Both a failed request and a null
            // list give null rather than an empty sequence.
            var (getSucceed, versions) = await UserCenter.GetSelfStockVersionList(UserGeneratedContentHelper.CookieManager?.OfficialSiteCookies);

            if (!getSucceed || versions == null)
            {
                return null;
            }

            // Copies four fields into new SelfStockVersion objects and materialises them with
            // ToList.
            return versions.Select(item => new SelfStockVersion
            {
                Version = item.Version,
                TimeStamp = item.Timestamp,
                Num = item.Num,
                DeadlineTimestamp = item.DeadlineTimestamp
            }).ToList();
        }

        public List<Security> GetSecurities()
        {
            return Weldalio.Sdk.SelfStockManager.instance.Query();
        }

        public void MoveSecuritiesAfter(Security refSecurity, IEnumerable<Security> securities)
        {
            NewProtocol.SelfStock.MoveSecuritiesAfter(refSecurity, securities);
        }

        public void MoveSecuritiesBefore(Security refSecurity, IEnumerable<Security> securities)
        {
            NewProtocol.SelfStock.MoveSecuritiesBefore(refSecurity, securities);
        }

        public void MoveSecuritiesToBegin(IEnumerable<Security> securities)
        {
            NewProtocol.SelfStock.MoveSecuritiesToBegin(securities);
        }

        public void MoveSecuritiesToEnd(IEnumerable<Security> securities)
        {
            NewProtocol.SelfStock.MoveSecuritiesToEnd(securities);
        }

        public void RemoveSecurities(IEnumerable<Security> securities)
        {
            NewProtocol.SelfStock.RemoveRange(securities);
        }

        public void RemoveSecurity(Security security)
        {
            NewProtocol.SelfStock.Remove(security);
        }

        public Task<bool> RevertSelfStockTo(SelfStockVersion version)
        {
            // Version and timestamp are sent as their ToString forms. The version argument is
            // dereferenced, so it must not be null.
            return UserCenter.RevertSelfStockVersion(version.Version.ToString(), version.TimeStamp.ToString(), UserGeneratedContentHelper.CookieManager?.OfficialSiteCookies);
        }

        public event Action<object, IEnumerable<Security>, IEnumerable<Security>> OnSecurityChanged;

        public event Action<object> OnAllSecuritiesChanged;

        public event Action<object> OnSecuritiesOrderChanged;

        public event Action SecurityListChanged;

        #endregion

        /// <summary>
        /// Each store change raises the added/removed diff, then whole-list changed, then order
        /// changed, all with the same sender and in that order, whatever the change was.
        /// </summary>
        public void SelfStock_SelfStockChanged(object sender, SelfStockChangedEventArgs args)
        {
            OnSecurityChanged?.Invoke(sender, args.Added, args.Removed);
            OnAllSecuritiesChanged?.Invoke(sender);
            OnSecuritiesOrderChanged?.Invoke(sender);
        }
    }
}
