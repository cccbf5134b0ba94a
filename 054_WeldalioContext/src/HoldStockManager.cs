/*
 * Exposes the held positions from PositionManager as a user-defined block. The security group
 * pulls its list through GetSecurities, and each PositionManager.PositionChanged is relayed as
 * SecurityListChanged.
 */
using Weldalio.Core;
using Weldalio.DataModel.Business;
using Weldalio.Sdk.TradeData;
using Weldalio.Util;
using Weldalio.Sdk;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldalio.Context
{
    internal class HoldStockManager : Singleton<HoldStockManager>, IHoldStockManager, IUserDefinedBlock
    {
        public HoldStockManager()
        {
            SecurityGroup = new UserDefinedSecurityGroup(GetSecurities);
            PositionManager.PositionChanged += (sender, e) => SecurityListChanged?.Invoke();
        }

        public string HighlightColorKey { get; set; } = PositionManager.HighlightColorKey;
        public Block Block => Blocks.HoldStock;
        public IReadOnlySecurityGroup SecurityGroup { get; private set; }
        public event Action SecurityListChanged;

        public List<Security> GetSecurities()
        {
            // Waits synchronously on the task's Result, so the caller is held until
            // PositionManager.ToSecurities finishes; a faulted task surfaces as an
            // AggregateException.
            return ToSecuritiesAsync().Result;
        }
        public Task<List<Security>> ToSecuritiesAsync()
        {
            return PositionManager.ToSecurities();
        }

        public bool IsNeedHighlight(Security security)
        {
            return PositionManager.IsNeedHighlight(security);
        }
    }
}
