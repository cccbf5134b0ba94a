/*
 * Runs delegates on a WPF dispatcher, either the application's or one passed in. The synchronous
 * methods call the delegate directly when the caller already owns the dispatcher's thread, and
 * otherwise use Invoke, which blocks until it finishes. The async methods always queue with
 * BeginInvoke, even from the UI thread, and return the DispatcherOperation at once. Methods that
 * rely on Application.Current throw InvalidOperationException when there is no application or
 * dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Weldalio.Table.Infrastructure.Utils
{
    internal static class UIThreadHelper
    {
        public static void ExecuteOnUIThread(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                throw new InvalidOperationException("无法获取当前应用程序的Dispatcher");

            // Running inline on the owning thread keeps the action in order with the caller's
            // code. From another thread, Invoke blocks the caller, so the UI thread must not be
            // waiting on that caller.
            if (dispatcher.CheckAccess())
            {
                action(); // 直接在当前线程执行
            }
            else
            {
                dispatcher.Invoke(action); // 在UI线程执行
            }
        }

        public static DispatcherOperation ExecuteOnUIThreadAsync(Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                throw new InvalidOperationException("无法获取当前应用程序的Dispatcher");

            return dispatcher.BeginInvoke(action, priority);
        }

        /// <summary>
        /// Takes the same path as the Action overload, but returns the function's value to the
        /// caller.
        /// </summary>
        public static T ExecuteOnUIThread<T>(Func<T> func)
        {
            if (func == null)
                throw new ArgumentNullException(nameof(func));

            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                throw new InvalidOperationException("无法获取当前应用程序的Dispatcher");

            if (dispatcher.CheckAccess())
            {
                return func();
            }
            else
            {
                return dispatcher.Invoke(func);
            }
        }

        /// <summary>
        /// Returns false instead of throwing when there is no application or dispatcher.
        /// </summary>
        public static bool IsOnUIThread()
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher?.CheckAccess() == true;
        }

        public static void ExecuteOnDispatcher(Dispatcher dispatcher, Action action)
        {
            if (dispatcher == null)
                throw new ArgumentNullException(nameof(dispatcher));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public static DispatcherOperation ExecuteOnDispatcherAsync(Dispatcher dispatcher, Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            if (dispatcher == null)
                throw new ArgumentNullException(nameof(dispatcher));
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            return dispatcher.BeginInvoke(action, priority);
        }
    }
}
