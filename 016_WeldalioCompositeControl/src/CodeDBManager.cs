using System.Linq;
using Flight.Base;
using Jalsavan.Sdk;
using Weldalio.Core;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// The code the grids show for an option or an OTC fund: the trading code of the contract the
    /// quotes list for that security (as CodeDBAccessorService reads them), else the security's own code.
    /// </summary>
    public static class CodeDBManager
    {
        public static string GetOptionDisplayCode(Security security)
        {
            if (Security.IsNullOrBad(security))
            {
                return string.Empty;
            }
            var contract = QuerySupport.ContractInfosFromQuotes?.FirstOrDefault(c => security.Equals(QuerySupport.ConvertSymbolToSecurity(c.Symbol)));
            return contract != null ? new Code_F(contract.Symbol).InstrumentId : security.Code.ToString();
        }
    }
}
