/*
 * Held-stock block: lists its securities asynchronously and says which securities to highlight
 * with HighlightColorKey.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Context
{
    public interface IHoldStockManager : IUserDefinedBlock, IWeldalioInterface
    {
        Task<List<Security>> ToSecuritiesAsync();
        bool IsNeedHighlight(Security security);
        string HighlightColorKey { get; set; } 
    }
}
