/*
 * Registers a drawline view as a module that builds its UI element directly. Each control it
 * creates is added to the shared manager, and the widget path is not supported.
 */
using System;
using System.Windows;

using Weldalio.Sdk.ModuleModel;

using Weldalio.DrawLineLib;
using Weldalio.DataVisualization.Component.UniversalComponent.DrawLineTool;

namespace Weldalio.Widgets
{
    public class DrawlineControlModule:ViewableModule
    {
        public DrawlineControlModule()
            : base()
        {

        }

        public override string WidgetKey
        {
            get { return WidgetKeys.DrawlineControl; }
        }

        public override Widget CreateWidget()
        {
            // Callers must obtain this view through CreateUIElement, because asking this module
            // for a Widget throws.
            throw new NotSupportedException();
        }

        public override UIElement CreateUIElement()
        {
            var control = new DrawlineControl();
            // The control is registered with the manager singleton before it is returned, so the
            // manager holds every control this method creates.
            DrawlineManager.GetInstance().AddDrawlineControl(control);
            return control;
        }
    }
}
