/*
 * Carries a list of securities together with an integer total, both as plain settable properties.
 */
using Weldalio.Core;
using System.Collections.Generic;

namespace Weldalio.Common
{
    public class OrderedResult
    {               
            public List<Weldalio.Core.Security> Securities { get; set; }
            public int Total { get; set; }
    }
}
