namespace Weldalio.Sdk.BsHistory
{
    /// <summary>
    /// Status of a flow step. Warning still counts as success, and the flow goes on to the next
    /// step.
    /// </summary>
    public enum BsFlowStatus
    {
        Pending = 0,  // 初始化状态
        Running = 1,  // 正在运行中
        Success = 2,  // 运行成功
        Warning = 3,  // 运行成功，但是存在警告(会继续往下走)
        Failed = 4,   // 运行失败
        // The history repair's name for a failed step.
        Fail = Failed,
    }
}
