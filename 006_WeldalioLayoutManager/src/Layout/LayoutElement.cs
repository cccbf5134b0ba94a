using System.ComponentModel;
using System.Windows;

namespace Weldalio.LayoutManager.Layout
{
    /// <summary>
    /// Base of every element of the layout model. Property changes are told through
    /// PropertyChanged; changes of the arrangement (children, sizes, orientation) through the
    /// root's Updated event, which the DockingManager that shows the tree follows.
    /// </summary>
    public abstract class LayoutElement : DependencyObject, ILayoutElement, INotifyPropertyChanged
    {
        public ILayoutContainer Parent { get; internal set; }

        public LayoutRoot Root
        {
            get
            {
                ILayoutElement element = this;
                while (element != null && !(element is LayoutRoot))
                    element = element.Parent;
                return element as LayoutRoot;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaiseLayoutUpdated()
        {
            Root?.OnUpdated();
        }
    }
}
