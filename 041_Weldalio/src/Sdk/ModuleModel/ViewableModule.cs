using System.Windows;

namespace Weldalio.Sdk.ModuleModel
{
    /// <summary>
    /// A module of the program: a factory for one kind of widget, exported to MEF as
    /// [Export(typeof(ViewableModule))] and found by the ModuleHost through its key or its widget
    /// key. A module names itself by overriding either key or WidgetKey; the other follows from it.
    /// </summary>
    public abstract partial class ViewableModule : IViewable, IModule
    {
        public virtual ModuleKey key => WidgetKey;

        public virtual string WidgetKey => key.ToString();

        /// <summary>
        /// The caption the widget box shows for this module.
        /// </summary>
        public virtual string WidgetTitle => WidgetKey;

        /// <summary>
        /// The drawing key of the widget box icon; null when the module has none.
        /// </summary>
        public virtual string WidgetImgKey => null;

        /// <summary>
        /// The size the module's widget asks for when laid out on its own; empty (0 x 0) unless the
        /// module sets one.
        /// </summary>
        public virtual Size DefaultSize { get; set; }

        /// <summary>
        /// Builds a new widget of this module; modules that provide a service object instead
        /// (CreateObject) give none.
        /// </summary>
        public virtual Widget CreateWidget()
        {
            return CreateObject() as Widget;
        }

        /// <summary>
        /// The widget shown when the module is opened on its own, before any configuration.
        /// </summary>
        public virtual Widget CreateDefaultWidget()
        {
            return CreateWidget();
        }

        /// <summary>
        /// A small widget for the mini chart bars, showing the given chart types.
        /// </summary>
        public virtual Widget CreateMiniWidgets(Weldalio.Sdk.ChartGroupBarTypes chartGroupBarTypes)
        {
            return CreateWidget();
        }

        public virtual UIElement CreateUIElement()
        {
            return CreateWidget();
        }

        /// <summary>
        /// For modules that provide a non-visual service object instead of a widget. Every module
        /// overrides this or CreateWidget.
        /// </summary>
        public virtual object CreateObject()
        {
            return CreateWidget();
        }

        public override string ToString()
        {
            return WidgetKey;
        }
    }
}
