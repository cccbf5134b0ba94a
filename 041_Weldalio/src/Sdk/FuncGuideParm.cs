/*
 * Defines the setting keys for guide and tip flags plus a stored last version, with each
 * constant's value equal to its own name. Used as element names by an XML store such as
 * FuncGuideConfigManager, they must remain valid XML names. Changing a value would stop it
 * matching anything already saved under the old string.
 */
namespace Weldalio.Sdk
{
    public class FuncGuideParm
    {

        /// <summary>
        /// 记录的上个版本号
        /// </summary>
        public const string LastVersion = "LastVersion";

        /// <summary>
        /// 是否显示了设置止盈止损的引导
        /// </summary>
        public const string IsShowedStopSetGuide = "IsShowedStopSetGuide";

        /// <summary>
        /// 是否显示了多账户引导
        /// </summary>
        public const string IsShowMulitAccount = "IsShowMulitAccount";

        /// <summary>
        /// 是否显示了快捷下单的提示
        /// </summary>
        public const string IsShowKeyBoardOrderTips = "IsShowKeyBoardOrderTips";

        /// <summary>
        /// 是否显示了鼠标悬停下单的提示
        /// </summary>
        public const string IsShowMouseOrderTips = "IsShowMouseOrderTips";

        /// <summary>
        /// 是否显示了图表设置（提示框）
        /// </summary>
        public const string IsShowChartSettingTips = "IsShowChartSettingTips";

        /// <summary>
        /// 是否显示了图表设置（红点）
        /// </summary>
        public const string IsShowChartSettingRedPoint = "IsShowChartSettingRedPoint";

        /// <summary>
        /// 是否显示了k线显示  自定义常用品种，涨跌幅引导
        /// </summary>
        public const string IsShowKlineModeTips = "IsShowKlineModeTips";
        /// <summary>
        /// The keys below follow the same naming pattern as above but have no descriptions.
        /// </summary>
        public const string IsShowAxisSetingTips = "IsShowAxisSetingTips";
        public const string IsHQSetingTips = "IsHQSetingTips";
        public const string IsShowDiyMouseOrderTips = "IsShowDiyMouseOrderTips";
    }
}
