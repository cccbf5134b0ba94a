using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.StockWarnSetting
{
    /// <summary>
    /// Body for both adding and updating an alert setting; Channel and AppName are always
    /// overwritten by the service from configuration, so values set by the caller are lost.
    /// WarnIndexs carries the condition list as a serialized string.
    /// </summary>
    public class StockWarnSettingRequest : WarnRequestBase
    {
        /// <summary>
        /// 预警条件默认响应规则
        /// </summary>
        [Description("id")]
        public string Id { get; set; }

        /// <summary>
        /// 应用名称
        /// </summary>
        [Description("appName")]
        public string AppName { get; set; }
        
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
        public string StkCode { get; set; }
        
        /// <summary>
        /// 证券名称 # 个股数值类型预警必填参数
        /// </summary>
        [Description("stkname")]
        public string StkName { get; set; }
        
        /// <summary>
        /// 条件预警类型编号
        /// </summary>
        [Description("warnType")]
        public string WarnType { get; set; }
        
        /// <summary>
        /// 预警推送频率
        /// </summary>
        [Description("frequency")]
        public string Frequency { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [Description("remark")]
        public string Remark { get; set; }
        
        /// <summary>
        /// 客户端传入的指定推送设备
        /// </summary>
        [Description("pushInfo")]
        public string PushInfo { get; set; }
        
        /// <summary>
        /// 具体预警条件（数组）
        /// [{'cond_id':'15','cond_value':'10.2'}]
        /// cond_id:预警条件编号    cond_value:该条件触发预警所必要的取值范围
        /// </summary>
        [Description("warnIndexs")]
        public string WarnIndexs { get; set; }
    }
}
