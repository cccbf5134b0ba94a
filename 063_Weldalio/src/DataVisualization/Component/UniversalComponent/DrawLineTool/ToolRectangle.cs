/*
 * Rectangle-style tool that starts a GraphicsRectangle at the click, with the Rectangle cursor
 * resource.
 */
using System.Windows;
using Weldalio.DataVisualization.Interface;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    internal class ToolRectangle : ToolRectangleBase
    {
        public ToolRectangle()
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream(DrawLineResource.Rectangle);
            this.ToolCursor = new Cursor(stream);
        }

        public override GraphicsBase GreateGraphics(Point point)
        {
            // The rectangle starts 5 units wide and high, so a click at (10, 20) gives (15, 25).
            return new GraphicsRectangle(point.X, point.Y, point.X + 5, point.Y + 5);
        }
    }
}
