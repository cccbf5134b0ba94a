using System;
using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 消息列表类型管理器
    /// </summary>
    public interface INotificationTypeManager : IWeldalioInterface
    {
        /// <summary>
        /// 消息列表类型的key名称
        /// </summary>
        List<int> KeyList { get; }

        /// <summary>
        /// 注册消息类型
        /// </summary>
        /// <param name="id">消息类型</param>
        /// <param name="name">消息名称</param>
        /// <param name="imgPath">定义的icon地址</param>
        /// <param name="needRedirect">是否需要跳转</param>
        /// <returns>注册结果，true：成功，false:失败</returns>
        bool RegistNotificationType(ref int id, string name, string imgPath, bool needRedirect = false);

        /// <summary>
        /// 获取Key所对应的名称
        /// </summary>
        string GetKeyName(int key);

        /// <summary>
        /// 通过Key获取Key的ListboxItem.Tag类型的值
        /// </summary>
        NotificationTypeItem GetKeyNotification(int key);

        /// <summary>
        /// 获取指定类型的默认显示数量
        /// </summary>
        /// <param name="type">类型</param>
        /// <returns>显示数量</returns>
        int GetDefaultViewCount(int type);

        /// <summary>
        /// 获取小消息图标信息
        /// </summary>
        /// <param name="id">类型Id</param>
        NotificationTypeItem GetIconInfo(int id);

        /// <summary>
        /// 消息是否在有效期
        /// </summary>
        /// <param name="data">INotifyData</param>
        /// <param name="time">接收到消息时接收的时间</param>
        /// <returns>true表示合法</returns>
        bool IsValidity(INotifyData data,DateTime time);
    }
}
