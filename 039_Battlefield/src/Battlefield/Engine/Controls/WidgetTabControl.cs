/*
 * Tab control whose tabs each host a widget, saving and restoring all of them as one XML element
 * with one child element per tab. Every tab it creates receives this control's ParentID.
 */
using Battlefield.Core;
using Weldalio.UI.Theming.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Weldalio.UI.Theming;

namespace Battlefield.Engine.Controls
{
    public class WidgetTabControl : EditableTabControl, IConfigurable
    {
        public WidgetTabControl(int _ParentID)
            : base()
        {
            ParentID = _ParentID;

            BorderThickness = new Thickness(0);
        }

        public int ParentID { get; set; }

        /// <summary>
        /// Tabs are written in their current Items order, which ImportConfig replays.
        /// </summary>
        public XElement ExportConfig()
        {
            XElement export = new XElement("WidgetTabControl");
            foreach (WidgetTabItem tab in Items)
            {
                export.Add(tab.ExportConfig());
            }
            return export;
        }

        public XElement ExportDefaultConfig()
        {
            return ExportConfig();
        }

        /// <summary>
        /// Each child element becomes a new tab appended after any tabs already present; existing
        /// items are not cleared first.
        /// </summary>
        public void ImportConfig(XElement root_element)
        {
            foreach (XElement widgettabitemconfig in root_element.Elements())
            {
                WidgetTabItem widgettabitem = new WidgetTabItem(ParentID);
                widgettabitem.ImportConfig(widgettabitemconfig);
                Items.Add(widgettabitem);
            }
        }

    }
}
