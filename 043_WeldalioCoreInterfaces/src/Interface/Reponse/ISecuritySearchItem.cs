using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// One security found by a search.
    /// </summary>
    public interface ISecuritySearchItem
    {
        Security Security { get; }

        string Name { get; }

        string DisplayCode { get; }
    }
}
