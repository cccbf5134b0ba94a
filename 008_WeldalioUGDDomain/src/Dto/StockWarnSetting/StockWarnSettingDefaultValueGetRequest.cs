/*
 * Query for GetDefaultValue, which sends it without assigning Channel. Its Description attributes
 * name CondId, MarketCode and StkCode as "condId", "marketcode" and "stkcode".
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.StockWarnSetting
{
    public class StockWarnSettingDefaultValueGetRequest : WarnRequestBase
    {
        /// <summary>
        /// 预警条件编号
        /// </summary>
        [Description("condId")]
        public string CondId { get; set; }
        
        /// <summary>
        /// 市场编码
        /// </summary>
        [Description("marketcode")]
        public string MarketCode { get; set; }
        
        /// <summary>
        /// 证券代码  # 个股数值类型预警必填参数
        /// </summary>
        [Description("stkcode")]
        public string StkCode { get; set; }
    }
}
