/*
 * Push-setting reply. GetSetting returns a new instance with null UserId and PushInfo when the API
 * returns no data.
 */
using System.Collections.Generic;

namespace Weldalio.UGD.Domain.Entity.WarnPush
{
    public class WarnPushSettingData
    {
        /// <summary>
        /// 客户end_id
        /// </summary>
        public string UserId { get; set; }
        
        /// <summary>
        /// 推送设备信息列表
        /// </summary>
        public IList<WarnPushSetting> PushInfo { get; set; }
    }
}
