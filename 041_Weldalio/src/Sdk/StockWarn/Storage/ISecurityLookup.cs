using System.Collections.Generic;
using System.Threading.Tasks;
using Weldalio.Core;

namespace Weldalio.Sdk.StockWarn.Storage
{
    /// <summary>Turns the codes and market strings kept in the warn files back into securities.</summary>
    public interface ISecurityLookup
    {
        /// <summary>One security per code that resolves; codes that don't are left out.</summary>
        Task<IReadOnlyDictionary<string, Security>> ResolveCodesAsync(IReadOnlyCollection<string> codes);

        Security FromMarketCode(string marketString, string code);
    }
}
