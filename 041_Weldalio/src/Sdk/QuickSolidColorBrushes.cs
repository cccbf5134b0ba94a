/*
 * Theme lookups typed as SolidColorBrush, so callers can read Color directly; DataRise and
 * ModuleBackground use the same keys as their QuickBrushes namesakes but go through
 * Theme.ResourceSolidColorBrush.
 */
using Weldalio.UI;
namespace Weldalio.Sdk
{
    using System.Windows;
    using System.Windows.Media;

    public sealed class QuickSolidColorBrushes
    {
        public static SolidColorBrush Alert
        {
            get
            {
                return Theme.ResourceSolidColorBrush(BrushKeys.Alert);
            }
        }

        public static SolidColorBrush DataRise
        {
            get
            {
                return Theme.ResourceSolidColorBrush(BrushKeys.DataRise);
            }
        }

        public static SolidColorBrush ModuleBackground
        {
            get
            {
                return Theme.ResourceSolidColorBrush(BrushKeys.Module);
            }
        }
    }
}
