/*
 * Posted by SetFrequencyAsync. Frequency is an int here, whereas StockWarnSettingRequest carries
 * frequency as a string.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.WarnPush
{
    public class WarnPushFrequencySetRequest : WarnRequestBase
    {
        /// <summary>
        /// 客户end_id
        /// </summary>
        [Description("userId")]
        public string UserId { get; set; }
        
        /// <summary>
        /// 推送频率(1:即时 0:每日)
        /// </summary>
        [Description("frequency")]
        public int Frequency { get; set; }
        
    }
}
