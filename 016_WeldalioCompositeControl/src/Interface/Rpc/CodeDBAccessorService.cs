using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.Core;

namespace Weldalio.Interface.Rpc
{
    /// <summary>
    /// The program's ICodeDBAccessorService: the futures and option contracts known from the
    /// quotes (QuerySupport.ContractInfosFromQuotes), each under its quotes code and market, its
    /// name and its trading code.
    /// </summary>
    public class CodeDBAccessorService : ICodeDBAccessorService
    {
        /// <summary>The entry whose trading code (with or without its exchange) is the code, in any case; null when none is held.</summary>
        public CodeModel GetCodeModel(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }
            return Entries(QuerySupport.ContractInfosFromQuotes?.Where(c => string.Equals(c.Symbol, code, StringComparison.OrdinalIgnoreCase) || string.Equals(new Code_F(c.Symbol).InstrumentId, code, StringComparison.OrdinalIgnoreCase)))
                .FirstOrDefault();
        }

        /// <summary>
        /// The entries whose code begins with the key (any case) or whose name holds it; the
        /// contract list is loaded first when none is held. Empty for an empty key.
        /// </summary>
        public async Task<List<CodeModel>> GetCodeModelByKeyAsync(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return new List<CodeModel>();
            }
            if (QuerySupport.ContractInfosFromQuotes == null)
            {
                await QuerySupport.InitTradeContractInfos(initAll: true, cacheFirst: true, isUpdateQuotes: false);
            }
            return Entries(QuerySupport.ContractInfosFromQuotes?.Where(c => Matches(c, key))).ToList();
        }

        internal static bool Matches(ContractInfo contract, string key)
        {
            return new Code_F(contract.Symbol).InstrumentId.StartsWith(key, StringComparison.OrdinalIgnoreCase)
                || (contract.ContractName?.Contains(key) ?? false);
        }

        private static IEnumerable<CodeModel> Entries(IEnumerable<ContractInfo> contracts)
        {
            foreach (var contract in contracts ?? Enumerable.Empty<ContractInfo>())
            {
                var security = QuerySupport.ConvertSymbolToSecurity(contract.Symbol);
                if (Security.IsNullOrBad(security))
                {
                    continue;
                }
                yield return new CodeModel
                {
                    Code = security.Code.ToString(),
                    MarketCode = security.Market.ToString(),
                    Name = contract.ContractName,
                    TradeCode = contract.Symbol,
                };
            }
        }
    }
}
