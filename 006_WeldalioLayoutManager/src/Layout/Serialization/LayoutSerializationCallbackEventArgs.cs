using System.ComponentModel;

namespace Weldalio.LayoutManager.Layout.Serialization
{
    /// <summary>
    /// Asked of the page for each content of a layout being loaded: set Content to the widget to
    /// show, or Cancel to leave the content out of the layout.
    /// </summary>
    public class LayoutSerializationCallbackEventArgs : CancelEventArgs
    {
        public LayoutSerializationCallbackEventArgs(LayoutContent model, object previousContent)
        {
            Model = model;
            Content = previousContent;
        }

        public LayoutContent Model { get; }

        public object Content { get; set; }
    }
}
