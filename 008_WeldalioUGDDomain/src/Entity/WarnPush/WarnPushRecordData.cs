using System.Collections.Generic;

namespace Weldalio.UGD.Domain.Entity.WarnPush
{
    /// <summary>
    /// Alert trigger history grouped by security; WarnSends can be null.
    /// </summary>
    public class WarnPushRecordData
    {
        /// <summary>
        /// 市场编码
        /// </summary>
        public string MarketCode { get; set; }
        
        /// <summary>
        /// 证券代码  个股数值类型预警必填参数
        /// </summary>
        public string StkCode { get; set; }
        
        /// <summary>
        /// 证券名称 个股数值类型预警必填参数
        /// </summary>
        public string StkName { get; set; }

        /// <summary>
        /// 预警触发记录
        /// </summary>
        public IList<WarnPushRecord> WarnSends { get; set; }
    }
}
