using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;

namespace Weldalio.Core.Interfaces.Reponse
{
    /// <summary>
    /// Snapshot of securities on a past date.
    /// </summary>
    public interface IHistorySnapshotReplyData : IReplyData, IQuerySecurityData, IBusinessResponse
    {
        IDictionary<Security, IDictionary<QuoteField, object>> SnapshotData { get; set; }
    }
}
