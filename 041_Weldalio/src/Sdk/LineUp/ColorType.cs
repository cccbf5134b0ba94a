namespace Weldalio.Sdk.LineUp
{
    /// <summary>
    /// Heat-map colour scheme.
    /// </summary>
    public enum ColorType
    {
        /// <summary>
        /// 热力红涨绿跌
        /// </summary>
        RedGreen = 0,

        /// <summary>
        /// 热力蓝涨红跌
        /// </summary>
        Blue = 1
    }
}
