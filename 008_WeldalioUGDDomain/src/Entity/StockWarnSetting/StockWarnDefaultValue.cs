/*
 * Reply type for GetDefaultValue. When the API sends no data, the service returns a new instance
 * with both strings null.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Entity.StockWarnSetting
{
    public class StockWarnDefaultValue
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public string UserId { get; set; }
        
        /// <summary>
        /// 数值类型预警项的默认值
        /// </summary>
        [Description("defaultValue")]
        public string DefaultValue { get; set; }

    }
}
