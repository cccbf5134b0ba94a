using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace PrefabComponent.Base
{
    /// <summary>
    /// Base of the ready-made components' views: a user control that rebinds its properties to
    /// each new view model it is given.
    /// </summary>
    public abstract class BasePrefab : UserControl
    {
        public BasePrefab()
        {
            DataContextChanged += OnDataContextChanged;
        }

        protected abstract void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e);

        /// <summary>
        /// Binds a property of this view to a path of the view model.
        /// </summary>
        protected void SetBinding(DependencyProperty property, string path, object source, BindingMode mode)
        {
            if (source == null)
            {
                BindingOperations.ClearBinding(this, property);
                return;
            }
            SetBinding(property, new Binding(path) { Source = source, Mode = mode });
        }
    }
}
