using Weldalio.UGD.Domain.Entity.WarnPush;
using System.Collections.Generic;

namespace Weldalio.UGD.Domain.Entity.StockWarnSetting
{
    /// <summary>
    /// 个股预警设置
    /// </summary>
    public class StockWarnSetting
    {
        /// <summary>
        /// 预警设置ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 应用名称
        /// </summary>
        public string AppName { get; set; }

        /// <summary>
        /// 客户id
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// 市场编码
        /// </summary>
        public string MarketCode { get; set; }

        /// <summary>
        /// 证券代码  对股票预警而言是市场编号
        /// </summary>
        public string StkCode { get; set; }

        /// <summary>
        /// 证券名称
        /// </summary>
        public string StkName { get; set; }

        /// <summary>
        /// 预警条件详细信息集合
        /// </summary>
        public IList<StockWarnIndex> WarnIndexs { get; set; }

        /// <summary>
        /// 分类编号
        /// </summary>
        public int WarnType { get; set; }

        /// <summary>
        /// 预警设置状态4启用1不启用
        /// </summary>
        public int WarnStatus{ get; set; }

        /// <summary>
        /// 预警推送频率
        /// </summary>
        public int Frequency { get; set; }
        
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        
        /// <summary>
        /// 客户端传入的指定推送设备
        /// </summary>
        public IList<WarnPushSetting> PushInfo { get; set; }
    }
}
