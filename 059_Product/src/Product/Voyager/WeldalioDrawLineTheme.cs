/*
 * Supplies the draw-line library's theme from the application's own theme: the default font family
 * and normal size, the app style flag, and brush resource keys for text, panel and border.
 */
using Weldalio.DrawLineLib.Interfaces;
using Weldalio.UI;
using static Weldalio.UI.Theme;
using System.Windows.Media;

namespace Product.Voyager
{
    internal class WeldalioDrawLineTheme : IDrawlineTheme
    {
        public FontFamily ThemeFamily => Weldalio.UI.Theme.Fonts.DefaultFontFamily;

        public double DefaultFontSize => Weldalio.UI.Theme.Fonts.Normal;

        public string AppStyle => AppStyleFlg.Weldalio;

        public string ForegroundKey => BrushKeys.C2;

        public string HighForegroundKey => BrushKeys.C1;

        public string PanelBackgroundKey => BrushKeys.F2;

        public string BorderBrushKey => BrushKeys.L2;
    }
}
