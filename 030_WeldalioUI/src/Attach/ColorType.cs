namespace Weldalio.UI.Attach
{
    /// <summary>
    /// The order is significant because the default value is Gray. Any code that stores these as
    /// integers depends on the ordinal positions, so add new colors at the end.
    /// </summary>
    public enum ColorType
    {
        /// <summary>
        /// 灰色
        /// </summary>
        Gray,

        /// <summary>
        /// 蓝色
        /// </summary>
        Blue,

        /// <summary>
        /// 绿色
        /// </summary>
        Green,

        /// <summary>
        /// 红色
        /// </summary>
        Red,

        /// <summary>
        /// 黄色
        /// </summary>
        Yellow,

        /// <summary>
        /// 深蓝，粗橘
        /// </summary>
        DarkBlue,

        /// <summary>
        /// 粗蓝，深橘
        /// </summary>   
        DarkRed,

        /// <summary>
        /// The level-2 expiry tip's renew button (059 UserLevel2DaysIsNotSupplyTip).
        /// </summary>
        Profit
    }

}
