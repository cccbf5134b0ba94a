using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Securities found by a keyword search.
    /// </summary>
    public interface ISearchSecuritiesResponse : Weldalio.Core.Interfaces.DataAccess.Business.IBusinessResponse
    {
        IReadOnlyList<ISecuritySearchItem> Securities { get; }

        int TotalCount { get; }
    }
}
