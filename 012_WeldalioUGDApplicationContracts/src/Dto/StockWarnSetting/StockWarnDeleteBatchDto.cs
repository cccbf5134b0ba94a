/*
 * Input to DeleteBatch: one user ID and a list of warning IDs.
 */
using System.Collections.Generic;

namespace Weldalio.UGD.Application.Contracts.Dto.StockWarnSetting
{
    public class StockWarnDeleteBatchDto
    {
        public string UserId { get; set; }
        public IList<string> WarnIds { get; set; }
    }
}
