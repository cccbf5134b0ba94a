/*
 * A response body exposing its list of IResponse items.
 */
using System.Collections.Generic;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Core.Interfaces.Dto
{
    public interface IResponseBody
    {
        IList<IResponse> DataResponses { get; }
    }
}
