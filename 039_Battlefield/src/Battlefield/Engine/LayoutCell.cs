using Battlefield.Engine.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Battlefield.Engine
{
    /// <summary>
    /// A cell of a layout: a widget that holds its own tabs of widgets. Its tab control carries the
    /// cell's number (a running count of the cells made) as the ParentID of its tabs. It is saved
    /// like any widget (its title and its tabs) and rebuilt by ModuleManagement from its type name.
    /// </summary>
    public class LayoutCell : NewWidget
    {
        private static int _lastID;

        public LayoutCell()
        {
            ID = Interlocked.Increment(ref _lastID);
            Tabs = new WidgetTabControl(ID);
            Content = Tabs;
        }

        public int ID { get; }

        public WidgetTabControl Tabs { get; }

        /// <summary>
        /// The widgets shown in the cell's tabs, in tab order.
        /// </summary>
        public IEnumerable<NewWidget> Widgets => Tabs.Items.OfType<TabItem>().Select(tab => tab.Content).OfType<NewWidget>();

        public override void Activate()
        {
            foreach (NewWidget widget in Widgets) widget.Activate();
        }

        public override void Deactive()
        {
            foreach (NewWidget widget in Widgets) widget.Deactive();
        }

        public override void StartDataFeed()
        {
            foreach (NewWidget widget in Widgets) widget.StartDataFeed();
        }

        public override void StopDataFeed()
        {
            foreach (NewWidget widget in Widgets) widget.StopDataFeed();
        }

        public override XElement ExportConfig()
        {
            return new XElement("LayoutCell", new XAttribute("TitleName", TagName ?? string.Empty), Tabs.ExportConfig());
        }

        public override XElement ExportDefaultConfig()
        {
            return new XElement("LayoutCell", new XAttribute("TitleName", TagName ?? string.Empty), Tabs.ExportDefaultConfig());
        }

        /// <summary>
        /// Takes the title, then adds a tab for each saved tab; a configuration without tabs
        /// leaves the cell's tabs as they are.
        /// </summary>
        public override void ImportConfig(XElement root_element)
        {
            base.ImportConfig(root_element);
            XElement tabs = root_element?.Element("WidgetTabControl");
            if (tabs != null)
            {
                Tabs.ImportConfig(tabs);
            }
        }
    }
}
