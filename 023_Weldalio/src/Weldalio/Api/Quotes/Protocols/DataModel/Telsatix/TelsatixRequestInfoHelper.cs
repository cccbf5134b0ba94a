/*
 * Wraps a list of securities in a codes-type range info. The list is assigned by reference, so
 * later changes to it show in the returned object.
 */
using Weldalio.Api.Quotes.Protocols.DataModel.Telsatix;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Model;
using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.DataModel.Telsatix
{
    public static class TelsatixRequestInfoHelper
    {
        public static ITelsatixRequestRangeInfo CreateRangeInfo(List<Security> securities)
        {
            CodesTelsatixRequestRangeInfo info = new CodesTelsatixRequestRangeInfo();
            info.Codes = securities;
            return info;
        }
    }
}
