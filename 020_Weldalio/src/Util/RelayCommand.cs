/*
 * Adapts two delegates to WPF's ICommand. A null predicate means the command is always enabled,
 * and a null action makes Execute do nothing.
 */
using System;
using System.Windows.Input;

namespace Weldalio.Util
{
    public class RelayCommand : ICommand
    {
        private Predicate<object> _canExcecute;
        private Action<object> _execute;
        public RelayCommand(Predicate<object> canExecute, Action<object> execute)
        {
            _canExcecute = canExecute;
            _execute = execute;
        }

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF re-asks CanExecute
        /// whenever the command manager signals a requery.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            if (_canExcecute == null)
                return true;
            return _canExcecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute?.Invoke(parameter);
        }
    }
}
