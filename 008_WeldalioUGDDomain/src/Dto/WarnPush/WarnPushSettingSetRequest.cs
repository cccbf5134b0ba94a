/*
 * Posted by SetSetting. PushInfo is a single text value here, while a push-setting reply returns a
 * list of WarnPushSetting.
 */
using System.ComponentModel;

namespace Weldalio.UGD.Domain.Dto.WarnPush
{
    public class WarnPushSettingSetRequest : WarnRequestBase
    {
        /// <summary>
        /// 客户end_id
        /// </summary>
        [Description("userId")]
        public string UserId { get; set; }
        
        /// <summary>
        /// 推送信息{'push_client':'android','push_status':'1','push_params':{'push_token':'YOUR_PUSH_TOKEN'}}
        /// </summary>
        [Description("pushInfo")]
        public string PushInfo { get; set; }

    }
    
   
}
