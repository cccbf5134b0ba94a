namespace Weldalio.Widgets
{
    /// <summary>
    /// 觅信状态相关
    /// </summary>
    public interface IF10Machine
    {
        /// <summary>
        /// 当前State
        /// </summary>
        State Current { get; }

        /// <summary>
        /// 上一个State
        /// </summary>
        State Pre { get; }

        /// <summary>
        /// 设置State
        /// </summary>
        /// <param name="state"></param>
        void SetState(F10BoxState state);
    }
}
