using System.Windows;

namespace Weldalio.CompositeControl
{
    /// <summary>
    /// Button layout for message boxes; the last two are exit prompts.
    /// </summary>
    public enum message_box_button_type
    {
        /// <summary>
        /// 是否按钮
        /// </summary>
        yes_or_no,

        /// <summary>
        /// 确定按钮
        /// </summary>
        yes,

        /// <summary>
        /// 带图片提示
        /// </summary>
        TipWidthImage,


        FuturesExit,

        SmartTradeExit
    }
}
