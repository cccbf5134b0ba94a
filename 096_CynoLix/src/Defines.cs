namespace CynoLix
{
    /// <summary>
    /// Windows Shell API 文件操作函数号
    /// 用于 SHFILEOPSTRUCT 结构体的 wFunc 字段，指示执行何种文件操作
    /// </summary>
    public enum FO_Func : uint
    {
        /// <summary>
        /// These values must equal the Windows shell FO_* codes, because wFunc is read by the shell
        /// and not by this program.
        /// </summary>
        FO_MOVE = 0x0001,     //文件移动（剪切）操作
        FO_COPY = 0x0002,     //文件复制操作
        FO_DELETE = 0x0003,   //文件删除操作
        FO_RENAME = 0x0004    //文件重命名操作
    }

    /// <summary>
    /// 进度条更新委托
    /// </summary>
    public delegate void ProgressBarsetter(double value);

    /// <summary>
    /// 单个更新包的执行状态
    /// </summary>
    public enum UpdateStatues
    {
        Now,
        Later,
        Success,  // 执行成功
        Failed    // 执行失败
    }
}
