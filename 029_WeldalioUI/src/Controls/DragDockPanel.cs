/*
 * A DockPanel that acts as a command source. A mouse press while the left button is down runs the
 * bound Command with CommandParameter, and IsEnabled follows the command's CanExecute each time it
 * raises CanExecuteChanged. Assigning Command goes through the property callback, which
 * unsubscribes the panel from the old command and subscribes it to the new one. The enabled state
 * is only updated when the command raises its event, not at the moment Command is assigned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldalio.UI.Controls
{
    public class DragDockPanel : DockPanel, ICommandSource
    {
        /// <summary>
        /// Per instance, so it holds the handler of this panel for as long as the panel lives.
        /// </summary>
        EventHandler? canExecuteChangedHandler;
        public DragDockPanel()
        {
        }

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
            "Command", typeof(ICommand), typeof(DragDockPanel), new PropertyMetadata(null, CommandChanged));

        public static readonly DependencyProperty CommandTargetProperty =
            DependencyProperty.Register(
            "CommandTarget", typeof(IInputElement), typeof(DragDockPanel), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register(
            "CommandParameter", typeof(object), typeof(DragDockPanel), new PropertyMetadata(null));

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public IInputElement? CommandTarget
        {
            get { return (IInputElement?)GetValue(CommandTargetProperty); }
            set { SetValue(CommandTargetProperty, value); }
        }
        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// Runs on every Command change, passing both the old and new values so the subscription
        /// can be moved.
        /// </summary>
        static void CommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DragDockPanel)d).HookUpCommand((ICommand)e.OldValue, (ICommand)e.NewValue);
        }

        void HookUpCommand(ICommand oldCommand, ICommand newCommand)
        {
            if (oldCommand != null)
            {
                RemoveCommand(oldCommand, newCommand);
            }
            AddCommand(oldCommand, newCommand);
        }
        void RemoveCommand(ICommand oldCommand, ICommand newCommand)
        {
            // A new delegate over the same method and target compares equal to the one that was
            // subscribed, so -= removes the earlier handler.
            EventHandler handler = CanExecuteChanged;
            oldCommand.CanExecuteChanged -= handler;
        }

        void AddCommand(ICommand? oldCommand, ICommand? newCommand)
        {
            // The new command's event keeps a reference to this handler, and through it to this
            // panel.
            canExecuteChangedHandler = new EventHandler(CanExecuteChanged);
            if (newCommand != null)
            {
                newCommand.CanExecuteChanged += canExecuteChangedHandler;
            }
        }

        void CanExecuteChanged(object? sender, EventArgs e)
        {
            if (Command != null)
            {
                // A RoutedCommand's CanExecute also takes a target, so CommandTarget is passed.
                // Any other ICommand gets only the parameter.
                RoutedCommand? command = Command as RoutedCommand;
                if (command != null)
                {
                    if (command.CanExecute(CommandParameter, CommandTarget))
                        IsEnabled = true;
                    else
                        IsEnabled = false;
                }
                else
                {
                    if (Command.CanExecute(CommandParameter))
                        IsEnabled = true;
                    else
                        IsEnabled = false;
                }
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {

            // This checks the left button's state rather than which button changed. A right press
            // made while the left button is held down also executes the command.
            if (Command != null && e.LeftButton == MouseButtonState.Pressed)
                Command.Execute(CommandParameter);
        }

    }
}
