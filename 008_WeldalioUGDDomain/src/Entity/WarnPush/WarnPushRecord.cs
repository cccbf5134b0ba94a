namespace Weldalio.UGD.Domain.Entity.WarnPush
{
    /// <summary>
    /// One alert trigger event; TouchTime is kept as the API's text, not parsed into a date.
    /// </summary>
    public class WarnPushRecord
    {
        /// <summary>
        /// 预警设置ID
        /// </summary>
        public int WarnId { get; set; }
        
        /// <summary>
        /// 用户唯一ID
        /// </summary>
        public string TouchId { get; set; }
        
        /// <summary>
        /// 触发预警时间（YYYY-MM-DD HH:MM:SS）
        /// </summary>
        public string TouchTime { get; set; }
        
        /// <summary>
        /// 预警详细信息
        /// </summary>
        public string TouchText { get; set; }
    }
}
