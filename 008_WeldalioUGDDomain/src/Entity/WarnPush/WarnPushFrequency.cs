/*
 * Frequency reply. GetFrequencyAsync returns a new instance, whose Frequency is 0, when the API
 * returns no data.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Entity.WarnPush
{
    public class WarnPushFrequency
    {
        /// <summary>
        /// 推送频率(1:即时 0:每日)
        /// </summary>
        [Description("frequency")]
        public int Frequency { get; set; }
    }
}
