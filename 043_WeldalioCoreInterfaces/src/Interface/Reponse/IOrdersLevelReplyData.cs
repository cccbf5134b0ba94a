using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Orders by price level of one security and side.
    /// </summary>
    public interface IOrdersLevelReplyData : IReplyData
    {
        int StatusCode { get; set; }

        IOrderLevelData Data { get; set; }
    }
}
