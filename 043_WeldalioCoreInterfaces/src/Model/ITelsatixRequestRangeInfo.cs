using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Range of a telsatix request: markets, blocks or codes, named by RangeType.
    /// </summary>
    public interface ITelsatixRequestRangeInfo
    {
        string RangeType { get; }
    }
}
