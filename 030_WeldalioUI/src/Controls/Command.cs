/*
 * Wraps an event as an ICommand, where Execute raises OnExecute with the parameter as sender and
 * CanExecute always returns true.
 */
using System;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    public class Command : ICommand
    {
        /// <summary>
        /// Handlers are discarded, so the command never signals a change in CanExecute.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        public Command()
        {

        }
        public event EventHandler OnExecute;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            if (OnExecute != null)
                OnExecute(parameter, EventArgs.Empty);
        }
    }
}
