namespace Weldalio.UGD.Domain.Entity.WarnPush
{
    /// <summary>
    /// One push device entry; PushParams is kept as raw text, not parsed.
    /// </summary>
    public class WarnPushSetting
    {
        /// <summary>
        /// 推送客户端标识
        /// </summary>
        public string PushClient { get; set; }
        
        /// <summary>
        /// 推送设置状态
        /// </summary>
        public string PushStatus { get; set; }
        
        /// <summary>
        /// 推送客户端参数
        /// </summary>
        public string PushParams { get; set; }
    }    
}
