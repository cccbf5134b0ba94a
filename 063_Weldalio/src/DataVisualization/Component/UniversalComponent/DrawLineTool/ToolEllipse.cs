/*
 * Rectangle-style tool that loads the Ellipse cursor resource and starts a GraphicsEllipse at the
 * click.
 */
using System.Windows;
using Weldalio.DataVisualization.Interface;
using System.Windows.Input;

namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    internal class ToolEllipse : ToolRectangleBase
    {
        public ToolEllipse()
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream(DrawLineResource.Ellipse);
            this.ToolCursor = new Cursor(stream);
        }

        public override GraphicsBase GreateGraphics(Point point)
        {
            // The ellipse starts with its second corner 1 unit right of and below the click.
            return new GraphicsEllipse(point.X, point.Y, point.X + 1, point.Y + 1);
        }
    }
}
