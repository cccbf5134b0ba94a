using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    /// <summary>
    /// F1/F2快捷键处理委托
    /// </summary>
    /// <param name="e"></param>
    /// <param name="pramat"></param>
    public delegate void F1F2Handler(KeyEventArgs e, string pramat);
}
