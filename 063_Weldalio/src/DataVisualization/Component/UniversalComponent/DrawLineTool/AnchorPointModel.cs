/*
 * Holds one anchor position of a drawn line; IsKeyPoint starts true unless set.
 */
using System.Windows;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class AnchorPointModel
    {
        public Point Point { get; set; }
        public bool IsKeyPoint { get; set; } = true;
    }
}
