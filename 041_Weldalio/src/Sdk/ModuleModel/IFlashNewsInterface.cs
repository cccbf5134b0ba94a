namespace Weldalio.Sdk.ModuleModel

{
    /// <summary>
    /// 快讯
    /// 用于contextmenu中获取右键菜单
    /// </summary>
    public interface IFlashNewsInterface
    {
        /// <summary>
        /// The right-click menu reads this combo box.
        /// </summary>
        System.Windows.Controls.ComboBox FilterSelectButton { get; set; } //用于contextmenu中获取右键菜单
        /// <summary>
        /// Raised once the combo box has been initialised.
        /// </summary>
        event ComboxInitFinishedDelegate OnComboxInitFinished;
    }
}
