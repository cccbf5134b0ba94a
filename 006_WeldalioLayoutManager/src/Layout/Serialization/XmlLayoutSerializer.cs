using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Weldalio.LayoutManager.Layout.Serialization
{
    /// <summary>
    /// Saves a docking manager's layout to an XML file and loads it back. The file holds the
    /// tree (LayoutRoot, then LayoutPanel, LayoutAnchorablePaneGroup, LayoutAnchorablePane and
    /// LayoutAnchorable elements) with sizes, orientation and each content's identity, header and
    /// floating place; attributes at their default are left out. The widgets are not saved: while
    /// loading, LayoutSerializationCallback is raised for each content so that the page makes its
    /// widget (or cancels the content). A file that is not such a layout throws and leaves the
    /// manager's layout as it was.
    /// </summary>
    public class XmlLayoutSerializer
    {
        private readonly ILayoutRootHost _host;

        public XmlLayoutSerializer(ILayoutRootHost manager)
        {
            _host = manager ?? throw new ArgumentNullException(nameof(manager));
        }

        public DockingManager Manager => _host as DockingManager;

        public event EventHandler<LayoutSerializationCallbackEventArgs> LayoutSerializationCallback;

        public void Serialize(string filepath)
        {
            var root = _host.Layout;
            var document = new XDocument(new XElement(nameof(LayoutRoot), root?.RootPanel == null ? null : Write(root.RootPanel)));
            using (var writer = XmlWriter.Create(filepath, new XmlWriterSettings { Indent = true }))
                document.Save(writer);
        }

        public void Deserialize(string filepath)
        {
            var document = XDocument.Load(filepath);
            if (document.Root?.Name.LocalName != nameof(LayoutRoot))
                throw new FormatException("Not a layout file: " + filepath);
            var panelElement = document.Root.Elements().SingleOrDefault();
            var root = new LayoutRoot { RootPanel = panelElement == null ? null : (LayoutPanel)Read(panelElement, true) };

            foreach (var content in root.Descendents<LayoutContent>().ToList())
            {
                var args = new LayoutSerializationCallbackEventArgs(content, null);
                LayoutSerializationCallback?.Invoke(this, args);
                if (args.Cancel)
                    content.Parent?.RemoveChild(content);
                else if (args.Content != null)
                    content.Content = args.Content;
            }
            root.CollectGarbage();
            _host.Layout = root;
        }

        private static XElement Write(ILayoutElement element)
        {
            var node = new XElement(element.GetType().Name);
            if (element is LayoutPositionableGroup group)
            {
                if (group is LayoutOrientableGroup orientable && orientable.IsVertical)
                    node.SetAttributeValue("Orientation", "Vertical");
                node.SetAttributeValue("DockWidth", group.DockWidthLength.ToString());
                node.SetAttributeValue("DockHeight", group.DockHeightLength.ToString());
                foreach (var child in ((ILayoutContainer)group).Children)
                    node.Add(Write(child));
            }
            else if (element is LayoutAnchorable content)
            {
                node.SetAttributeValue("Title", content.Title);
                node.SetAttributeValue("ContentId", content.ContentId);
                node.SetAttributeValue("PluginGuid", content.PluginGuid);
                WriteFlag(node, "IsSelected", content.IsSelected, false);
                WriteFlag(node, "IsDefault", content.IsDefault, false);
                WriteFlag(node, "CanClose", content.CanClose, true);
                WriteFlag(node, "CanFloat", content.CanFloat, true);
                WriteNumber(node, "FloatingLeft", content.FloatingLeft);
                WriteNumber(node, "FloatingTop", content.FloatingTop);
                WriteNumber(node, "FloatingWidth", content.FloatingWidth);
                WriteNumber(node, "FloatingHeight", content.FloatingHeight);
                WriteNumber(node, "AutoHideMinWidth", content.AutoHideMinWidth);
                WriteNumber(node, "AutoHideMinHeight", content.AutoHideMinHeight);
            }
            return node;
        }

        private static void WriteFlag(XElement node, string name, bool value, bool byDefault)
        {
            if (value != byDefault)
                node.SetAttributeValue(name, value ? "True" : "False");
        }

        private static void WriteNumber(XElement node, string name, double value)
        {
            if (value != 0)
                node.SetAttributeValue(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        private static ILayoutElement Read(XElement node, bool isRootPanel)
        {
            switch (node.Name.LocalName)
            {
                case nameof(LayoutPanel):
                    return ReadGroup(new LayoutPanel(), node, false);
                case nameof(LayoutAnchorablePaneGroup) when !isRootPanel:
                    return ReadGroup(new LayoutAnchorablePaneGroup(), node, false);
                case nameof(LayoutAnchorablePane) when !isRootPanel:
                    return ReadGroup(new LayoutAnchorablePane(), node, true);
                default:
                    throw new FormatException("Unexpected layout element " + node.Name.LocalName);
            }
        }

        private static LayoutPositionableGroup ReadGroup(LayoutPositionableGroup group, XElement node, bool isPane)
        {
            group.DockWidthLength = DockLength.Parse((string)node.Attribute("DockWidth") ?? "*");
            group.DockHeightLength = DockLength.Parse((string)node.Attribute("DockHeight") ?? "*");
            if (group is LayoutOrientableGroup orientable)
                orientable.IsVertical = (string)node.Attribute("Orientation") == "Vertical";
            foreach (var child in node.Elements())
            {
                if (isPane)
                    ((LayoutAnchorablePane)group).Children.Add(ReadAnchorable(child));
                else
                    ((LayoutOrientableGroup)group).Children.Add((ILayoutPanelElement)Read(child, false));
            }
            return group;
        }

        private static LayoutAnchorable ReadAnchorable(XElement node)
        {
            if (node.Name.LocalName != nameof(LayoutAnchorable))
                throw new FormatException("Unexpected pane content " + node.Name.LocalName);
            return new LayoutAnchorable
            {
                Title = (string)node.Attribute("Title"),
                ContentId = (string)node.Attribute("ContentId"),
                PluginGuid = (string)node.Attribute("PluginGuid"),
                IsSelected = ReadFlag(node, "IsSelected", false),
                IsDefault = ReadFlag(node, "IsDefault", false),
                CanClose = ReadFlag(node, "CanClose", true),
                CanFloat = ReadFlag(node, "CanFloat", true),
                FloatingLeft = ReadNumber(node, "FloatingLeft"),
                FloatingTop = ReadNumber(node, "FloatingTop"),
                FloatingWidth = ReadNumber(node, "FloatingWidth"),
                FloatingHeight = ReadNumber(node, "FloatingHeight"),
                AutoHideMinWidth = ReadNumber(node, "AutoHideMinWidth"),
                AutoHideMinHeight = ReadNumber(node, "AutoHideMinHeight"),
            };
        }

        private static bool ReadFlag(XElement node, string name, bool byDefault)
        {
            var text = (string)node.Attribute(name);
            return text == null ? byDefault : bool.Parse(text);
        }

        private static double ReadNumber(XElement node, string name)
        {
            var text = (string)node.Attribute(name);
            return text == null ? 0 : double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
