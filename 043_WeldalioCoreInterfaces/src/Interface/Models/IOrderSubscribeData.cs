using System.Collections.Generic;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Models
{
    /// <summary>
    /// Pushed order queue of a subscription.
    /// </summary>
    public interface IOrderSubscribeData : ISubscribeDataBase, IReplyData
    {
        int ErrorCode { get; set; }

        List<Weldalio.Core.Interfaces.Interface.Reponse.IOrderReplyItem> Data { get; set; }
    }
}
