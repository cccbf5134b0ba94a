using System.ComponentModel;
using System.Windows.Controls;
using Weldalio.LayoutManager.Layout;

namespace Weldalio.LayoutManager.Controls
{
    /// <summary>
    /// Shows the widget of a layout content, in a pane or a floating window; its DataContext is
    /// the content. A content is shown by one such control at a time: a new one takes the widget
    /// from the one before.
    /// </summary>
    public class LayoutAnchorableControl : ContentControl
    {
        public LayoutAnchorableControl(LayoutContent model)
        {
            Model = model;
            Focusable = false;
            (model.View as LayoutAnchorableControl)?.Release();
            model.View = this;
            DataContext = model;
            Content = model.Content;
            model.PropertyChanged += Model_PropertyChanged;
        }

        public LayoutContent Model { get; }

        internal void Release()
        {
            Model.PropertyChanged -= Model_PropertyChanged;
            if (Model.View == this)
                Model.View = null;
            Content = null;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(LayoutContent.Content))
                Content = Model.Content;
        }
    }
}
