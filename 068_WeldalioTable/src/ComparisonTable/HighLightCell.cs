/*
 * Pairs a rectangle with the theme brush key that fills it.
 */
using System.Windows;
namespace Weldalio.Table.ComparisonTable
{
    internal class HighLightCell
    {
        public Rect Rect { get; set; }
        public string BackgroundKey { get; set; }
    }
}
