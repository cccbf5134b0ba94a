using System.Collections.Generic;
using Weldalio.Core;
using Weldalio.Core.Interfaces.DataAccess.Business;
using Weldalio.Core.Interfaces.Dto;
using Weldalio.Core.Interfaces.Model;
using Weldalio.Core.Interfaces.Reponse;

namespace Weldalio.Core.Interfaces.Interface.Reponse
{
    /// <summary>
    /// Sorted rows: field values by trade class and security, the order of securities and the total count.
    /// </summary>
    public interface ISortMarketReplyData : IReplyData, IQuerySecurityData, IBusinessResponse
    {
        IDictionary<string, SecurityDataDic> Data { get; set; }

        IList<Security> securities { get; set; }

        uint Total { get; set; }

        ISortQuoteParmeters RequestModel { get; set; }
    }
}
