/*
 * Request for the service's DeleteBatch. Its inherited Channel is overwritten with the configured
 * channel before posting, so callers fill only UserId and WarnIds.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.StockWarnSetting
{
    public class StockWarnDeleteBatchRequest : WarnRequestBase
    {
        /// <summary>
        /// 客户end_id
        /// </summary>
        [Description("userId")]
        public string UserId { get; set; }
        
        /// <summary>
        /// 需要删除预警设置的编号(多个编号以逗号分割)
        /// </summary>
        [Description("warnIds")]
        public string WarnIds { get; set; }
    }
}
