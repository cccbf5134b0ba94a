using System.Collections.Generic;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Models
{
    /// <summary>
    /// Data of one subscription push, handed to the subscriber.
    /// </summary>
    public interface ISubscribeDataBase
    {
    }
}
