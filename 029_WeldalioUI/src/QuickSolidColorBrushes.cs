/*
 * Works like QuickBrushes, but each getter reads its key through Theme.ResourceSolidColorBrush, so
 * the result is typed as SolidColorBrush. Callers can then read its Color or pass it to the
 * SolidColorBrush overloads of OfStrength without a cast.
 */
using System.Windows;
using System.Windows.Media;

namespace Weldalio.UI
{
    /// <summary>
    /// 用于快速生成画刷。<para> 
    /// 消除了画刷引用名称的硬编码耦合，提高了可维护性（maintain-ability）
    /// </summary>
    public sealed class QuickSolidColorBrushes
    {
        // Brushes public static property available for XAML binding are placed here.
        public static SolidColorBrush ModuleBackground => Theme.ResourceSolidColorBrush(BrushKeys.Module);

        public static SolidColorBrush DataRise => Theme.ResourceSolidColorBrush(BrushKeys.DataRise);

        public static SolidColorBrush Alert => Theme.ResourceSolidColorBrush(BrushKeys.Alert);

        public static SolidColorBrush SelectInActice => Theme.ResourceSolidColorBrush(BrushKeys.SelectInactive);

        public static SolidColorBrush SelectActice => Theme.ResourceSolidColorBrush(BrushKeys.SelectActive);
    }
}
