using System.Collections.Generic;
using Weldalio.Core;

namespace Weldalio.Interface
{
    /// <summary>
    /// An option grid as the call and put boards drive it: the underlying's latest price (the
    /// in/out-of-the-money line), whether its rows can be traded, and each contract's money kind.
    /// </summary>
    public interface ISecurityOptionInterface
    {
        double LatestPrice { get; set; }

        bool IsGridSecurityTradeEnable { get; set; }

        void SetSecuritiesType(Dictionary<Security, OptionType> securityTypeDic);
    }

    /// <summary>
    /// An option grid that marks the contracts grouped into a chosen strategy: on or off, and each
    /// chosen contract with the contracts of its group.
    /// </summary>
    public interface IOptionStrategyGroupable
    {
        bool IsOptionStrategyGroupEnable { get; set; }

        Dictionary<Security, List<Security>> SecurityGroupDic { get; set; }
    }

    /// <summary>
    /// A grid that keeps the field values last received for each of its securities.
    /// </summary>
    public interface ISecurityDataCacheGettable
    {
        Dictionary<Security, Dictionary<Field, object>> SecurityFieldDataCache { get; }
    }
}
