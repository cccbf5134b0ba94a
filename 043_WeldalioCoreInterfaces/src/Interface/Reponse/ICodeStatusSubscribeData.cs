using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Pushed trading status changes.
    /// </summary>
    public interface ICodeStatusSubscribeData : Weldalio.Core.Interfaces.Interface.Models.ISubscribeDataBase, ICodeStatusInfosHolder
    {
    }
}
