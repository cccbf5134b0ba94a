/*
 * Query for the settings Get, which overwrites Channel. Here the property Code carries the
 * "stkcode" name, where the other requests use StkCode.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.StockWarnSetting
{
    public class StockWarnSettingGetRequest : WarnRequestBase
    {
        /// <summary>
        /// 客户end_id
        /// </summary>
        [Description("userId")]
        public string UserId { get; set; }
        
        /// <summary>
        /// 市场编码
        /// </summary>
        [Description("marketcode")]
        public string MarketCode { get; set; }
        
        /// <summary>
        /// 证券代码  # 个股数值类型预警必填参数
        /// </summary>
        [Description("stkcode")]
        public string Code { get; set; }
    }
}
