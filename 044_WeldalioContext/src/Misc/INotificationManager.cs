using System.Collections.Generic;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 小消息管理
    /// </summary>
    public interface INotificationManager : IWeldalioInterface
    {
        /// <summary>
        /// 收到第一波通知
        /// </summary>
        void RaiseIncomeFirstEvent(object sender, NotifyIncomeArgs args);

        /// <summary>
        /// 收到第二波通知
        /// </summary>
        void RaiseIncomeSecondEvent(object sender, NotifyIncomeArgs args);

        /// <summary>
        /// 客户端显示的数据
        /// </summary>
        List<GroupNotifyData> ListDataList { get; set; }

        /// <summary>
        /// 存储项
        /// </summary>
        /// <param name="data">组内信息</param>
        void SaveItemData(INotifyData data);

        /// <summary>
        /// 存储项，赋值pushId
        /// </summary>
        /// <param name="data">组内信息</param>
        void SaveItemDataByPusgId(INotifyData data);

        /// <summary>
        /// 删除组
        /// </summary>
        void RemoveGroup(int type);

        /// <summary>
        /// 删除项
        /// </summary>
        void RemoveItemData(INotifyData data);

        /// <summary>
        /// 是否有未读消息
        /// </summary>
        bool HasMessage();

        /// <summary>
        /// 查看所有类型，进行没显示则显示
        /// </summary>
        void CheckAllType();

        /// <summary>
        /// 是否已经存在
        /// </summary>
        bool IsExist(string message,int type);

        /// <summary>
        /// 是否已经存在
        /// </summary>
        /// <param name="mData">要查询的数据</param>
        /// <returns>true，存在；false，不存在；</returns>
        bool IsDataExist(INotifyData mData);

        /// <summary>
        /// 显示消息通知弹窗
        /// </summary>
        void ShowNotificationPopu(INotifyData data);
    }

}
