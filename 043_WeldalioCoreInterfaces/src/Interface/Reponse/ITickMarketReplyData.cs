using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Tick reply of one security.
    /// </summary>
    public interface ITickMarketReplyData : ITimeTableReplyData
    {
    }
}
