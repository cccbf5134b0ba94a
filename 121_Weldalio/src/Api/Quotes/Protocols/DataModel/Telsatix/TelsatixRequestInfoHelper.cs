/*
 * Builds include ranges from securities.
 */
using Weldalio.Api.Quotes.Protocols.Common;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;



public static class TelsatixRequestInfoHelper
{
    /// <summary>
    /// Always gives a codes range that holds the same list reference, so later edits to the list
    /// show through.
    /// </summary>
    public static ITelsatixRequestRangeInfo CreateRangeInfo(List<Security> securities)
    {
        var include = new CodesTelsatixRequestRangeInfo() { Codes = securities };
        return include;
    }
}
