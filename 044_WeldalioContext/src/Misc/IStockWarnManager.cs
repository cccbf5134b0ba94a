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
        None,
        /// <summary>
        /// The bell flashes: a triggered alert not read yet.
        /// </summary>
        Warning,
        /// <summary>
        /// The bell shows enabled: the security has an open alert.
        /// </summary>
        Normal,
        /// <summary>
        /// The bell shows disabled.
        /// </summary>
        Disabled,
        /// <summary>
        /// The bell is hidden.
        /// </summary>
        Gone,
        /// <summary>
        /// The controller's bell for an unread triggered alert (the flashing bell).
        /// </summary>
        Flash = Flashing,
        RED_BELL = Warning,
        /// <summary>
        /// The title bar's bell for an alert just received: the flashing bell.
        /// </summary>
        AlertGet = Warning,
        /// <summary>
        /// The controller's bell for an open alert.
        /// </summary>
        GOLD_BELL = Normal,
        /// <summary>
        /// The controller's bell for a security without local alerts.
        /// </summary>
        GRAY_BELL = Disabled,
        /// <summary>
        /// The controller's no-bell state.
        /// </summary>
        NO_ALAR = Gone,
        // Named by the stock warn views and the notices.
        Has_Img,
        Normal_Img,
        Old,
        StockWarn,
        Temporary_Img,
        Today,
        TopRed,
        TopYellow,
        Undefine,
        WarnData,
        WarnIcon,
        sf,
        // Named by the chart's alert lines (a price-alert result, which they leave alone).
        PriceWarn,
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
