/*
 * Plugs the volume statistic view into the host through its widget key and builds its widget.
 */
using Weldalio.Sdk.ModuleModel;
using Weldalio.Api.Quotes;
using Weldalio.Sdk;
using Weldalio.UI;

namespace Weldalio.Widgets.FuturePro
{
    /// <summary>
    /// 成交量统计
    /// </summary>
    public class VolumeStatisticModule : ViewableModule
    {
        /// <summary>
        /// 组件批次号
        /// </summary>
        public override string WidgetKey => WidgetKeys.VolumStatistic;
        /// <summary>
        /// 创建组件
        /// </summary>
        /// <returns></returns>
        public override Widget CreateWidget()
        {
            // Each call returns a new widget that is handed this module.
            return new VolumeStatisticWidget(this);
        }
    }
}
