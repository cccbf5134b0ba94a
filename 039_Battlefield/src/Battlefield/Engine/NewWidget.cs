using System.Windows.Controls;
using System.Xml.Linq;

namespace Battlefield.Engine
{
    /// <summary>
    /// Base of the engine's widgets: a control with a tag name (the tab header and the
    /// "TitleName" attribute of its configuration), the metadata it was created from, and the
    /// activation, configuration and data-feed calls the engine makes on it.
    /// </summary>
    public abstract class NewWidget : UserControl, IWidget, IWidgetRequest
    {
        public string ScriptSymbolName { get; set; }

        public string TagName { get; set; }

        /// <summary>
        /// The module metadata entry that created the widget (WidgetMetaData.CreateWidget).
        /// </summary>
        public WidgetMetaData MetaData { get; internal set; }

        /// <summary>
        /// The widget's link group, saved with its configuration; a widget not linked to others
        /// is in the group with no name.
        /// </summary>
        public NewWidgetGroup LinkGroup { get; set; } = new NewWidgetGroup(string.Empty);

        public abstract void Activate();

        public abstract void Deactive();

        public virtual void Reactivate()
        {
            Deactive();
            Activate();
        }

        public abstract XElement ExportConfig();

        public abstract XElement ExportDefaultConfig();

        /// <summary>
        /// Takes the tag name from the configuration's TitleName attribute, as the widgets
        /// export it; without one the tag name stays.
        /// </summary>
        public virtual void ImportConfig(XElement root_element)
        {
            TagName = root_element?.Attribute("TitleName")?.Value ?? TagName;
        }

        /// <summary>
        /// A widget that shows no market data has no feed: those that do override both calls.
        /// </summary>
        public virtual void StartDataFeed()
        {
        }

        public virtual void StopDataFeed()
        {
        }

        public virtual void RestartDataFeed()
        {
            StopDataFeed();
            StartDataFeed();
        }
    }
}
