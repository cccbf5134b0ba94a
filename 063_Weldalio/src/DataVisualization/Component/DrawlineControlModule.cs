/*
 * On each CreateObject call, builds a new DrawLineControl, adds it to the instance that
 * DrawlineManager.GetInstance returns, and returns the control, so the manager sees every control
 * this module creates. WidgetKey ties the module to the draw-line widget key.
 */
using Weldalio.DrawLineTool;
using Weldalio.DrawLineTool.UIControl;
using Weldalio.Sdk;
using Weldalio.Sdk.ModuleModel;

namespace Weldalio.DataVisualization.Component
{
    public class DrawlineControlModule : ViewableModule
    {
        public DrawlineControlModule()
        {
        }

        public override string WidgetKey
        {
            get
            {
                return WidgetKeys.DrawlineControl;
            }
        }

        public override object CreateObject()
        {
            DrawLineControl drawlineControl = new DrawLineControl();
            DrawlineManager.GetInstance().AddDrawlineControl(drawlineControl);
            return drawlineControl;
        }
    }
}
