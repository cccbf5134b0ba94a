/*
 * Configures a generic drawing tool from a tool type and handle count and leaves all mouse
 * handling to the base Tool; the TrueCircle type gets the ellipse cursor and every other type gets
 * the line cursor.
 */
using Weldalio.DataVisualization.Interface;
using System.Windows;
using System.Windows.Controls;
using Weldalio.Sdk;



namespace Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool
{
    public class NormalTool : Tool
    {
        public NormalTool(ToolType tool, int handleCount)
        {
            this.CurToolType = tool;
            this.HandleCount = handleCount;
            if (this.CurToolType == ToolType.TrueCircle)
            {
                this.ToolCursor = CommonHelpers.GetCursorByResource(DrawLineResource.Ellipse);
            }
            else
            {
                this.ToolCursor = CommonHelpers.GetCursorByResource(DrawLineResource.Line);
            }
        }
    }
}
