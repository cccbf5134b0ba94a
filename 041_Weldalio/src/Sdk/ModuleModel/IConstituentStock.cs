namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Stock view with constituent labels and a running average change.
    /// </summary>
    public interface IConstituentStock
    {
        /// <summary>
        /// 提示板块标签是否显示
        /// </summary>
        event UpdateSecurityLabelHandle UpdateSecurityLabel;

        /// <summary>
        /// Raised to update the average.
        /// </summary>
        event UpdateAverageHandle UpdateAvgHandle;

        /// <summary>
        /// 获取是否获取过历史涨幅
        /// </summary>
        bool IsHasCheckTable { get; set; }

        /// <summary>
        /// 更新股票平均值
        /// </summary>
        /// <param name="percentage"></param>
        void UpdateAverage(double percentage);
    }
}
