using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Trading status of the requested securities.
    /// </summary>
    public interface ICodeStatusReplyData : IReplyData, ICodeStatusInfosHolder
    {
    }
}
