using System.Threading.Tasks;
using System.Collections.Generic;
namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 小消息客户端
    /// </summary>
    public interface INotificationClient : IWeldalioInterface
    {
        /// <summary>
        /// 发送回执
        /// </summary>
        void SendReply(INotifyData data);
        /// <summary>
        /// 获取消息分组设置
        /// </summary>
        List<int> GetNotificationSettingTypes();
  
        /// <summary>
        /// 打开消息之前
        /// </summary>
        Task BeforeOpenMessage(INotifyData data);

    }
}
