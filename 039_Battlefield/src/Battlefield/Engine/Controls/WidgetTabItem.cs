/*
 * A single tab hosts one NewWidget as its content and round-trips it through XML. Export records
 * the widget's runtime type name as an attribute and the widget's own config as the first child
 * element. Import passes that name to ModuleManagement.CreateWidget, restores the child config and
 * takes the header from the widget's TagName. The constructor also attaches a context menu with a
 * settings entry.
 */
using Battlefield.Core;
using Weldalio.UI.Theming.Controls;
using System;
using System.Windows;
using System.Xml.Linq;
using Weldalio.UI.Theming;
using System.Windows.Controls;
using System.Linq;

namespace Battlefield.Engine.Controls
{
    public class WidgetTabItem : EditableTabItem, IConfigurable
    {
        public WidgetTabItem(int _ParentID)
            :base()
        {
            ParentID = _ParentID;
            ContextMenu = MakeWidgetTabItemContextMenu();
        }

        public int ParentID { get; set; }

        MenuItem MakeSettingsMenuItem()
        {
            MenuItem mSettings = new MenuItem()
            {
                Header = "设置",
            };
            mSettings.Click += (object sender, RoutedEventArgs e) =>
            {
                var widget = Content as NewWidget;
                System.Diagnostics.Debug.Assert(widget != null);
            };
            return mSettings;
        }

        ContextMenu MakeWidgetTabItemContextMenu()
        {
            return new ContextMenu()
            {
                Items = 
                {
                    MakeSettingsMenuItem(),
                }
            };
        }

        public XElement ExportConfig()
        {
            XElement export = new XElement("WidgetTabItem");
            // A tab whose content is not a NewWidget exports as a bare element with no WidgetType
            // attribute and no child.
            if (Content is NewWidget)
            {
                NewWidget w = Content as NewWidget;
                // ImportConfig later passes this full type name to CreateWidget.
                export.Add(new XAttribute("WidgetType", w.GetType().ToString()));
                export.Add(w.ExportConfig());
            }

            return export;
        }

        public XElement ExportDefaultConfig()
        {
            return ExportConfig();
        }

        public void ImportConfig(XElement root_element)
        {
            var widget = ModuleManagement.CreateWidget(root_element.Attribute("WidgetType").Value);
            // The widget's config is expected as the first child element, which is the only child
            // ExportConfig adds.
            widget.ImportConfig(root_element.Elements().First());

            Header = widget.TagName;
            Content = widget;
        }
    }
}
