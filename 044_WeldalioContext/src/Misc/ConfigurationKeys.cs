/*
 * String constants for slash-separated configuration paths: whether the smart stock-pick welcome
 * tip stays hidden, and the saved block highlight position and color.
 */
namespace Weldalio.Context.Misc
{
    public sealed class ConfigurationKeys
    {
        /// <summary>
        /// 智能选股欢迎语不再显示
        /// </summary>
        public const string SmartPickTip = "function_set/information/smartpicktip_no_show";

        /// <summary>
        /// 板块高亮位置
        /// </summary>
        public const string BlockHighLightPosition = @"blocks/highlightposition";

        /// <summary>
        /// 保存的板块高亮颜色
        /// </summary>
        public const string BlockHighLightColor = @"blocks/highlightcolor";
    }
}
