/*
 * Declares one method that sub-pages implement to receive an executed routed command event.
 */
using System.Windows.Input;

namespace Weldalio.Sdk.ModuleModel
{
    public interface ISubPageHandlers
    {

        void  handled_keyboard_event(object sender, ExecutedRoutedEventArgs  e);
    }
}
