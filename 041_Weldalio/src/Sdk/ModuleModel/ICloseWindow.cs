namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Windows that raise a close request and save a note.
    /// </summary>
    public interface ICloseWindow
    {
        /// <summary>
        /// 关闭窗口
        /// </summary>
        event CloseWindowHandle CloseWindow;
        /// <summary>
        /// 保存便签
        /// </summary>
        /// <param name="IsClose">如果是按了叉叉就要关闭，如果保存按钮就不要关闭</param>
        System.Threading.Tasks.Task<bool> SaveNote(object sender);

        /// <summary>
        /// Returns whether a tip should be shown.
        /// </summary>
        bool GetIsTip();
    }
}
