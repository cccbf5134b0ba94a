using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Rank (bid/ask 500) reply.
    /// </summary>
    public interface IRankReplyData : ITimeTableReplyData
    {
    }
}
