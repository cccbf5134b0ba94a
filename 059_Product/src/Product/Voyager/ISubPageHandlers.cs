using System.Windows.Input;

namespace Product.Voyager
{
    /// <summary>
    /// Sub-pages implement this to receive keyboard commands routed from their host.
    /// </summary>
    public interface ISubPageHandlers
    {

        void  handled_keyboard_event(object sender, ExecutedRoutedEventArgs  e);
    }
}
