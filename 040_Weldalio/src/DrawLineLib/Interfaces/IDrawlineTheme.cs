using System.Windows.Media;

namespace Weldalio.DrawLineLib.Interfaces
{
    /// <summary>
    /// 画线工具的字体与画刷资源键，由宿主程序注册
    /// </summary>
    public interface IDrawlineTheme
    {
        FontFamily ThemeFamily { get; }
        double DefaultFontSize { get; }
        string AppStyle { get; }
        string ForegroundKey { get; }
        string HighForegroundKey { get; }
        string PanelBackgroundKey { get; }
        string BorderBrushKey { get; }
    }
}
