using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.Dto;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Description of one telsatix data column for a market.
    /// </summary>
    public interface IWencaiMetaDataInfo
    {
        string Market { get; set; }

        string ValueType { get; set; }

        string Unit { get; set; }

        string Timestamp { get; set; }
    }
}
