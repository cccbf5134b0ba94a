/*
 * A business response exposing a read-only list of news config entries, returned by
 * QueryNewsConfigAsync.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.DataAccess.Business
{
    public interface IQueryNewsConfigResponse : IBusinessResponse
    {
        IReadOnlyList<INewsConfigInfo> Infos { get; }
    }
}
