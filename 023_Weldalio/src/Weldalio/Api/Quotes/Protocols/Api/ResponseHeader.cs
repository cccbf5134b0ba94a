/*
 * Holds a header's trace info entries in one list created up front, starting empty and never
 * replaced.
 */
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.ELK;

using System.Collections.Generic;

namespace Weldalio.Api.Quotes.Protocols.Api
{
    public class ResponseHeader : IResponseHeader
    {
        private readonly IList<IElkTraceInfo> _infos = new List<IElkTraceInfo>();

        public IList<IElkTraceInfo> Infos => _infos;
    }
}
