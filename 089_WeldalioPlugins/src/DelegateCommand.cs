/*
 * Adapts an action and an optional predicate to ICommand. Execute forwards to the action, and
 * CanExecute uses the predicate or returns true when none was given. CanExecuteChanged subscribes
 * handlers to CommandManager.RequerySuggested, so WPF re-queries enablement itself.
 */
using System;
using System.Windows.Input;

namespace Weldalio.Plugins
{
    internal sealed class DelegateCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object>? _canExecute;

        public DelegateCommand(Action<object> execute, Predicate<object>? canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
