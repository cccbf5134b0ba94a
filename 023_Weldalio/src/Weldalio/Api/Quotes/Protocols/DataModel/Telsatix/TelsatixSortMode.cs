/*
 * Sort order where desc is zero, so an unset value sorts descending.
 */
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    public enum TelsatixSortMode
    {
        desc = 0,

        asc = 1,

    }
}
