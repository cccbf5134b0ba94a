namespace Weldalio.Widgets
{
    /// <summary>
    /// F10状态对象的父级状态类
    /// </summary>
    public interface IState
    {
        /// <summary>
        /// 鼠标移入
        /// </summary>
        void MouseEnterView();

        /// <summary>
        /// 鼠标移出
        /// </summary>
        void MouseLeaveView();

        /// <summary>
        /// 停顿时间触发
        /// </summary>
        void StewingTimeOut();
    }
}
