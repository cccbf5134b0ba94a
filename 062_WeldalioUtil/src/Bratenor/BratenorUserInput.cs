namespace Weldalio.Util.Bratenor
{
    /// <summary>
    /// 用户输入
    /// </summary>
    public enum BratenorUserInput
    {
        /// <summary>
        /// default(BratenorUserInput) is click; none is 7, so unset fields read as click unless
        /// initialised.
        /// </summary>
        click = 0, //单击
        d_click = 1, //双击
        c_roll = 2, //按住拖动
        roll = 3, //左滑
        roll_right = 4, //右滑/hover
        extra = 5, //额外功能
        hover = 6, //hover
        none = 7, //空行为
        up_roll = 8, // 上滑
        down_roll = 9 // 下滑
    }
}
