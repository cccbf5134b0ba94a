namespace Weldalio.Sdk
{
    /// <summary>
    /// iwencai指令类型
    /// </summary>
    public enum IwencaiCommandType
    {
        /// <summary>
        /// 跳转页面
        /// </summary>
        page,
        /// <summary>
        /// 打开网页
        /// </summary>
        web,
        /// <summary>
        /// 执行命令(操作指令)
        /// </summary>
        command
    }
}
