/*
 * A reply with an IsBad flag and a list of response headers, both read-only.
 */
using System.Collections.Generic;

namespace Weldalio.Core.Interfaces.Dto
{
    public interface IReplyData
    {
        bool IsBad { get; }
        IList<IResponseHeader> Headers { get; }
    }
}
