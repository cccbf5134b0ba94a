/*
 * Posted url-encoded by GetSetting, with Channel left as the caller set it.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.WarnPush
{
    public class WarnPushSettingGetRequest : WarnRequestBase
    {
        /// <summary>
        /// 客户end_id
        /// </summary>
        [Description("userId")]
        public string UserId { get; set; }
    }
}
