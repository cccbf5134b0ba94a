/*
 * Attached properties that let bindings drive keyboard focus on WPF elements. Setting IsFocused to
 * true on a TextBox queues a focus at input priority, moves the caret and scroll to the end, then
 * clears the property back to false so the next true is a change again. Setting FocusedCommand
 * hooks the element's GotKeyboardFocus event. The handler reads FocusedCommand and
 * FocusedCommandParameter from the element and runs the command when CanExecute allows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
#pragma warning disable IDE0003

namespace Weldalio.Plugins
{
    public static class FocusRequestBehavior
    {
        public static bool GetIsFocused(DependencyObject element) => (bool)element.GetValue(IsFocusedProperty);
        public static void SetIsFocused(DependencyObject element, bool value) => element.SetValue(IsFocusedProperty, value);

        public static ICommand GetFocusedCommand(DependencyObject element) => (ICommand)element.GetValue(FocusedCommandProperty);
        public static void SetFocusedCommand(DependencyObject element, ICommand value) => element.SetValue(FocusedCommandProperty, value);

        public static object GetFocusedCommandParameter(DependencyObject element) => element.GetValue(FocusedCommandParameterProperty);
        public static void SetFocusedCommandParameter(DependencyObject element, object value) => element.SetValue(FocusedCommandParameterProperty, value);

        /// <summary>
        /// Binds two-way by default, so the reset to false also flows back to the bound source.
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused",
                typeof(bool),
                typeof(FocusRequestBehavior),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsFocusedChanged));

        public static readonly DependencyProperty FocusedCommandProperty =
            DependencyProperty.RegisterAttached("FocusedCommand",
                typeof(ICommand), typeof(FocusRequestBehavior),
                new PropertyMetadata(null, OnFocusedCommandChanged));

        public static readonly DependencyProperty FocusedCommandParameterProperty = DependencyProperty.RegisterAttached("FocusedCommandParameter", typeof(object), typeof(FocusRequestBehavior));

        private static void OnIsFocusedChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            // Only a change to true on a TextBox acts; false, including the reset queued below,
            // returns early.
            if (dependencyObject is not System.Windows.Controls.TextBox textBox || args.NewValue is not bool isFoucsed || !isFoucsed)
                return;

            textBox.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                textBox.Focus();
                textBox.Select(textBox.Text.Length, 0);

                textBox.ScrollToEnd();

                SetIsFocused(textBox, false);

            }), System.Windows.Threading.DispatcherPriority.Input);
        }

        private static void OnFocusedCommandChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is not UIElement element)
                return;

            // Removing before adding means a switch from one command to another leaves exactly one
            // handler, and a change to null unhooks it.
            if (args.OldValue != null)
                element.GotKeyboardFocus -= Element_GotKeyboardFocus;

            if (args.NewValue != null)
                element.GotKeyboardFocus += Element_GotKeyboardFocus;
        }

        private static void Element_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is not DependencyObject element)
                return;

            // Both values are read when focus arrives, so later changes to either property apply
            // without rehooking the event.
            var command = GetFocusedCommand(element);
            var parameter = GetFocusedCommandParameter(element);

            if (command != null && command.CanExecute(parameter))
                command.Execute(parameter);
        }
    }
}
