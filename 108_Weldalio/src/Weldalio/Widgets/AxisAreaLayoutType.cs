namespace Weldalio.Widgets {
    /// <summary>
    /// 坐标轴布局类型
    /// </summary>
    public enum AxisAreaLayoutType {
        /// <summary>
        /// 主动态
        /// </summary>
        normal = 0,
        /// <summary>
        /// 隐藏左轴
        /// </summary>
        hide_axis_y = 1,
        /// <summary>
        /// 副轴
        /// </summary>
        hide_axis_ya = 2,
        /// <summary>
        /// 副轴靠左
        /// </summary>
        axis_ya_on_left = 3,
        /// <summary>
        /// 左副都隐藏
        /// </summary>
        axis_hide_y_and_ya = 4,
        /// <summary>
        /// 迷你版
        /// </summary>
        in_mini_app = 5,
        /// <summary>
        /// 分笔指标
        /// </summary>
        tickIndex = 6,
    }
}
