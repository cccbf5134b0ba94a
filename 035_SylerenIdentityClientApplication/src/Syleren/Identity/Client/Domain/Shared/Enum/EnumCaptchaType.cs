namespace Syleren.Identity.Client.Domain.Shared.Enum
{
    /// <summary>
    /// Values start at 1, so a default or unset value of 0 matches no captcha type.
    /// </summary>
    internal enum EnumCaptchaType
    {
        /// <summary>
        /// 纯数字
        /// </summary>
        Number = 1,

        /// <summary>
        /// 字符串
        /// </summary>
        Character = 2,

        /// <summary>
        /// 点击
        /// </summary>
        Click = 3,

        /// <summary>
        /// 滑动块
        /// </summary>
        Slider = 4
    }
}
