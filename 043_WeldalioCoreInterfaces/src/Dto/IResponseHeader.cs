/*
 * A response header exposing a list of ELK trace info records.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.ELK;

namespace Weldalio.Core.Interfaces.Dto
{
    public interface IResponseHeader
    {
        IList<IElkTraceInfo> Infos { get; }
    }
}
