using System;
using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Serialization;

namespace Weldalio.Core.Interfaces.Model
{
    /// <summary>
    /// Snapshot of securities as they stood on a past date.
    /// </summary>
    public interface IHistorySnapshotParameters : ISerializer, ISecuritiesHolder, IFieldsHolder
    {
        DateTime SnapshotDate { get; set; }

        string SourceId { get; set; }
    }
}
