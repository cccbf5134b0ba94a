namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// Checked before the module is built.
    /// </summary>
    public interface IGotoMainWindow
    {
        /// <summary>
        /// 此模块构造前确定是否直接进入主界面
        /// </summary>
        bool IsgotoMainWindow { get; set; }
    }
}
