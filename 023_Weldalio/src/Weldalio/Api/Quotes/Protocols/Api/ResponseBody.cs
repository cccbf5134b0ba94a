/*
 * Holds a body's data responses in one list created up front, starting empty and never replaced.
 */
using System.Collections.Generic;

using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Response;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public class ResponseBody : IResponseBody
    {
        private readonly IList<IResponse> _dataResponses = new List<IResponse>();

        public IList<IResponse> DataResponses => _dataResponses;
    }
}
