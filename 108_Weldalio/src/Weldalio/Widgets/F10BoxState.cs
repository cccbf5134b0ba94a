namespace Weldalio.Widgets
{
    /// <summary>
    /// 觅信box的状态枚举
    /// </summary>
    public enum F10BoxState
    {
        /// <summary>
        /// 觅信稳定状态
        /// </summary>
        Normol = 0,
        /// <summary>
        /// 觅信消失状态
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// 鼠标移入状态
        /// </summary>
        Selected = 2,

        // 063's courier box (BoxState, the same three states) names the steady state so.
        Normal = Normol,
    }
}
