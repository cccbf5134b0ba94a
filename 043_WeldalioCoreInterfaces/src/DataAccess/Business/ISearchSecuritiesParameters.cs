/*
 * Search input in which Keyword and Limit are get-only through this interface, while Markets stays
 * settable after creation. The factory defaults limit to 20.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface ISearchSecuritiesParameters
    {
        string Keyword { get; }
        int Limit { get; }

        IReadOnlyCollection<Market> Markets { get; set; }
    }
}
