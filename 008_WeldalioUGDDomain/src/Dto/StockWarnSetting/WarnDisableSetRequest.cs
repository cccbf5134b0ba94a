/*
 * Posted by DisableStockWarnAsync, which does not assign Channel, so Channel stays as the caller
 * set it.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.StockWarnSetting
{
    public class WarnDisableSetRequest : WarnRequestBase
    {
        /// <summary>
        /// 客户id
        /// </summary>
        [Description("userId")]
        public string UserId { get; set; }
        
        /// <summary>
        /// 预警条件设置编号
        /// </summary>
        [Description("warnId")]
        public string WarnId { get; set; }
    }
}
