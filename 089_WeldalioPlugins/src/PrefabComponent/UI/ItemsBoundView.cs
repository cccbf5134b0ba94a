using System.Collections.Specialized;
using System.Windows.Controls;

namespace PrefabComponent.UI
{
    /// <summary>
    /// A view drawn from a collection of its DataContext (a view model of type T): drawn again whenever the
    /// DataContext or that collection changes.
    /// </summary>
    public abstract class ItemsBoundView<T> : UserControl where T : class
    {
        protected ItemsBoundView()
        {
            DataContextChanged += (sender, e) => Bind(e.NewValue as T);
        }

        protected T ViewModel { get; private set; }

        /// <summary>The collection of the view model that the view shows.</summary>
        protected abstract INotifyCollectionChanged ItemsOf(T viewModel);

        /// <summary>Draws the view model's items (ViewModel may be null).</summary>
        protected abstract void ShowItems();

        private void Bind(T viewModel)
        {
            if (ViewModel != null)
            {
                ItemsOf(ViewModel).CollectionChanged -= Items_CollectionChanged;
            }
            ViewModel = viewModel;
            if (ViewModel != null)
            {
                ItemsOf(ViewModel).CollectionChanged += Items_CollectionChanged;
            }
            ShowItems();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowItems();
        }
    }
}
