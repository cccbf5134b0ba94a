using Weldalio.Core;
using System;

namespace Weldalio.Context.Misc
{
    /// <summary>
    /// 预警响铃icon类型：可响铃、不可响铃、闪动预警
    /// </summary>
    public enum ImageType
    {
        /// <summary>
        /// Bell can ring.
        /// </summary>
        Able,
        /// <summary>
        /// Bell cannot ring.
        /// </summary>
        DisAble,
        /// <summary>
        /// Flashing alert.
        /// </summary>
        Flashing,
        /// <summary>
        /// No bell icon.
        /// </summary>
        None
    }

    /// <summary>
    /// 股票预警管理器
    /// </summary>
    public interface IStockWarnManager: IWeldalioInterface
    {
        /// <summary>
        /// 显示股票预警窗口
        /// </summary>
        /// <param name="security">股票信息</param>
        void ShowStockWarnWindow(Security security);

        /// <summary>
        /// 判断是否为23预警列表的服务证券
        /// </summary>
        /// <param name="security">股票信息</param>
        bool IsWarningListContains(Security security);

        /// <summary>
        /// 判断是否为只显示未读的23预警列表的服务证券
        /// </summary>
        /// <param name="security">股票信息</param>
        bool IsNotReadWarningListContains(Security security);

        /// <summary>
        /// 判断是否为应用云端计算问财预警服务的证券
        /// </summary>
        /// <param name="security">股票信息</param>
        bool IsCloudWarnContains(Security security);

        /// <summary>
        /// 判断证券是否可使用股票预警功能
        /// </summary>
        /// <param name="security">股票信息</param>
        bool IsHasAbleWarn(Security security);

        /// <summary>
        /// 获取股票预警图标类型
        /// </summary>
        ImageType GetBellType(Security security);

        /// <summary>
        /// 预警响铃触发
        /// </summary>
        event Action<Security, ImageType> WarnTriggered;

        /// <summary>
        /// 提示图标闪烁触发
        /// </summary>
        event Action<Security, ImageType> AlertFlashingTriggered;

        /// <summary>
        /// 问财预警-是否为飙风眼预警
        /// </summary>
        bool IsFlashingWarnContains(Security security);

        /// <summary>
        /// 是否读过问财预警结果
        /// </summary>
        bool IsReadCloudWarnResult(Security security);
    }
}
