/*
 * Hosts a chart widget made of a drawing canvas above a script editor, with a collection of series
 * that the canvas draws. The constructor builds the canvas with a reference back to this chart, so
 * the canvas can read Serieses whenever it replots. Saving writes only a Chart element carrying
 * the TitleName attribute, and loading defers entirely to the base widget.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Battlefield.Engine;
using Battlefield.Engine.Controls;
using Weldalio.Core;
using Weldalio.UI;
using Weldalio.UI.Controls;

namespace Battlefield.Standard.Widgets
{
    public class Chart : NewWidget
    {
        internal PlotCanvas ChartCanvas
        {
            get;
        }

        internal ScriptIDE ScriptIDE
        {
            get;
        } = new ScriptIDE { Height = 128 };

        internal SeriesCollection Serieses
        {
            get;
        } = new SeriesCollection();

        public Chart()
        {
            ChartCanvas = new PlotCanvas(this);

            // The canvas is added after the 128-high editor, and with LastChildFill set the
            // DockPanel gives its last child whatever height is left.
            var master_panel = new DockPanel
            {
                LastChildFill = true
            };

            master_panel.AddChild(ScriptIDE, Dock.Bottom);
            master_panel.AddChild(ChartCanvas, Dock.Top);

            Content = master_panel;
        }

        public override void Activate()
        {
        }

        public override void Deactive()
        {
        }

        public override XElement ExportConfig()
        {
            // Only TagName is saved; series, canvas and editor state are not written.
            return new XElement("Chart",
                new XAttribute("TitleName", TagName));
        }

        public override XElement ExportDefaultConfig()
        {
            return ExportConfig();
        }

        public override void ImportConfig(XElement element)
        {
            base.ImportConfig(element);
        }

        public override void StartDataFeed()
        {
        }

        public override void StopDataFeed()
        {
        }
    }
}
